/*
 * Defines three import modes with implicit values 0, 1 and 2, each labelled by a Description
 * attribute.
 */
using System.ComponentModel;
using EvroVo.Common;
using EvroVo.Common.Converters;
using EvroVo.Common.Helpers;
using EvroVo.Domain.Models;
using Prism.Mvvm;

namespace EvroVo.Module.Material.ViewModels
{
    public enum ImportType
    {
        [Description("新增")]
        Add,
        [Description("修改")]
        Update,
        [Description("百度物料")]
        Baidu
    }
}
