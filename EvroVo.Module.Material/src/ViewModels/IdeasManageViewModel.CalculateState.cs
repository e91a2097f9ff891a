/*
 * Declares, inside the partial view model, a nested four-value enum for the effect report's
 * calculation state; it holds no logic.
 */
using Dapper.FastCrud;
using Unity;
using Prism.Commands;
using Prism.Events;
using Prism.Mvvm;
using EvroVo.Common.Interfaces;
using EvroVo.Common.Utils;
using EvroVo.Controls;
using EvroVo.Domain.Data;
using EvroVo.Domain.Data.Repositories;
using EvroVo.Domain.Models;
using EvroVo.Domain.Services;
using EvroVo.Module.Material.ViewModels;
using System.Windows;

namespace EvroVo.Module.Material.ViewModels {
	public partial class IdeasManageViewModel : BindableBase, INevigate, IExport {
		#region 效果报表
		/// <summary>
		/// 计算状态
		/// </summary>
		public enum CaculateCommonState {
			/// <summary>
			/// Zero, so an unassigned field of this type reads as NotCaculate.
			/// </summary>
			NotCaculate = 0,
			/// <summary>
			/// The later values count up implicitly: Caculating is 1, Cancel 2, Complete 3.
			/// </summary>
			Caculating,
			Cancel,
			Complete
		}
		#endregion
	}
}
