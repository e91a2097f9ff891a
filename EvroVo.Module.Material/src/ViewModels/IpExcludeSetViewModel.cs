/*
 * Edits the dialog's IP exclusion patterns as newline-separated text. The constructor turns a JSON
 * array into one pattern per line, and each change to ExcludeIps reruns ValidateExcludeIps through
 * the registered rule. GetJsonResoult turns the lines back into a JSON array. Confirm only closes
 * the window while no validation errors remain, and ExitMode records how the dialog ended.
 */
using Unity;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using EvroVo.Common;
using EvroVo.Common.Validation;
using EvroVo.Domain.Data;
using EvroVo.Domain.Models;
using Prism.Commands;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;

namespace EvroVo.Module.Material.ViewModels
{
    public class IpExcludeSetViewModel : ValidatableBindableBase
	{
		public IpExcludeSetViewModel(string ips = null, int ipExcludeLimit = 300)
		{
			IpExcludeLimit = ipExcludeLimit;
			if (!string.IsNullOrEmpty(ips))
			{
				StringBuilder sb = new StringBuilder();
				// Each array element becomes its own line; input that is not a JSON array makes
				// JArray.Parse throw.
				var ipjson = JArray.Parse(ips);
				foreach (var ip in ipjson)
				{
					sb.AppendLine(ip.ToString());
				}
				ExcludeIps = sb.ToString();
			}
			// The rule's message is fixed, so the specific reason for a failure is read from
			// ErrorMsg, which ValidateExcludeIps sets before returning false.
			AddRule(nameof(ExcludeIps), () => (ValidateExcludeIps())).WithMessage("IP格式错误");
			ConfirmCmd = new DelegateCommand<object>((wnd) =>
			{
				Close(wnd, DialogExitMode.Confirm);
			});

			CancelCmd = new DelegateCommand<object>((wnd) => Close(wnd, DialogExitMode.Cancel));
		}
		private string excludeIps;

		public string ExcludeIps
		{
			get { return excludeIps; }
			set
			{
				SetProperty(ref excludeIps, value);
				ValidateProperty(value, nameof(ExcludeIps));
			}
		}

		private int ipExcludeLimit;

		public int IpExcludeLimit
		{
			get { return ipExcludeLimit; }
			set { ipExcludeLimit = value; }
		}


		private string errorMsg;

		public string ErrorMsg
		{
			get { return errorMsg; }
			set { SetProperty(ref errorMsg, value); }
		}

		private bool ValidateExcludeIps()
		{
			var ipList = ExcludeIps?.Split(new string[] { "\r\n" }, StringSplitOptions.RemoveEmptyEntries);
			if (ipList != null && ipList.Count() > IpExcludeLimit)
			{
				ErrorMsg = $"最多只能设置{IpExcludeLimit}个IP排除地址";
				return false;
			}
			if (ipList != null && ipList.Count() > 0)
			{
				int sccount = 0;
				for (int i = 0; i < ipList.Count(); i++)
				{
					for(int j=0; j < i; j++)
					{
						if (ipList[i] == ipList[j])
						{
							ErrorMsg = $"第{i + 1}行与第{j + 1}行重复";
							return false;
						}
					}
					if (!Regex.IsMatch(ipList[i], @"^((2[0-4]\d|25[0-5]|(1\d{2})|([1-9]?\d))\.){2}(((2[0-4]\d|25[0-5]|(1\d{2})|([1-9]?\d))\.((2[0-4]\d|25[0-5]|(1\d{2})|([1-9]?\d)|\*)))|(\*\.\*))$")) {
						ErrorMsg = $"第{i + 1}行 IP格式错误";
						return false;
					}
					// Duplicates are checked before format on each line, and the sixth line ending
					// in '*.*' fails.
					if(ipList[i].EndsWith("*.*"))
					{
						sccount++;
						if (sccount > 5)
						{
							ErrorMsg = $"两个字段为*号的IP段最多可以设置5个";
							return false;
						}
					}
				}
			}
			ErrorMsg = string.Empty;
			return true;
		}
		public string GetJsonResoult()
		{
			string res = string.Empty;
			List<string> ipList = new List<string>();
			// Returns an empty string, not "[]", when no non-blank lines remain.
			var iplist = ExcludeIps?.Split(new string[] { "\r\n" }, StringSplitOptions.RemoveEmptyEntries);
			if (iplist != null && iplist.Count() > 0)
			{
				foreach (var item in iplist)
				{
					ipList.Add(item.ToString());
				}
				res = JsonConvert.SerializeObject(ipList);
			}
			return res;
		}

		private DelegateCommand<object> confirmCmd;

		public DelegateCommand<object> ConfirmCmd
		{
			get { return confirmCmd; }
			set { SetProperty(ref confirmCmd, value); }
		}

		private DelegateCommand<object> cancelCmd;

		public DelegateCommand<object> CancelCmd
		{
			get { return cancelCmd; }
			set { SetProperty(ref cancelCmd, value); }
		}

		public DialogExitMode ExitMode = DialogExitMode.Cancel;
		private void Close(object wnd, DialogExitMode exitMode = DialogExitMode.Cancel)
		{
			if (exitMode == DialogExitMode.Confirm)
			{
				// A confirm with validation errors leaves the window open and ExitMode unchanged.
				if (this.HasErrors) return;
			}
			var window = wnd as Window;
			if (window != null)
			{
				window.Close();
			}
			this.ExitMode = exitMode;
		}
	}
}
