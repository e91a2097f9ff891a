/*
 * Defines editable, validating item models for one ad type's content, and a generic container that
 * turns that content to and from a JSON Data string. Item models validate in two layers.
 * Data-annotation attributes are gathered once per type into a static map, and device-dependent
 * rules are registered the first time Device is assigned. ZenmeNiaModel<T>.ParseJson deserializes
 * Data into List and pushes the container's Device into every item and its nested sub-links, which
 * is what triggers rule registration. It then pads brand tab lists to a fixed length. ToJson
 * reverses this and writes List back into Data.
 */
#region

using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using System.Reflection;
using Newtonsoft.Json;
using EvroVo.Common.Utils;
using EvroVo.Common.Validation;
using EvroVo.Domain.Models.Ad.ZenmeNia;
using EvroVo.Domain.Validation;

#endregion

namespace EvroVo.Domain.Models
{
	public class ZenmeNiaSubLinkItemModel : ZenmeNiaItemModel
	{
		private string _Title;
		private string _Url;
		private ZenmeNiaDeviceType _Device;

		/// <summary>
		/// Holds each property of this type that carries validation attributes, with its
		/// attributes. The static constructor fills it once, and every instance's ValidateAll reads
		/// it.
		/// </summary>
		private static Dictionary<PropertyInfo, IEnumerable<ValidationAttribute>> NeedvalidatePropertyMap;

		[JsonProperty("title")]
		[Required(ErrorMessage = "链接文字不能为空")]
		public string Title
		{
			get { return _Title; }
			set
			{
				// Trimming happens before storing, so surrounding spaces never reach validation or
				// serialized JSON.
				value = CommonHelper.TrimSpace(value);
				SetProperty(ref _Title, value);
				ValidateProperty(value);
			}
		}

		[JsonProperty("url")]
		[Required(ErrorMessage = "链接网址不能为空")]
		public string Url
		{
			get { return _Url; }
			set
			{
				// Trimming runs before the prefix helper, so the stored value can differ from the
				// assigned text. The rules below check that normalized value.
				value = CommonHelper.AddHttpPrefix(CommonHelper.TrimSpace(value));
				SetProperty(ref _Url, value);
				ValidateProperty(value);
			}
		}

		[JsonIgnore]
		public int Max
		{
			// These are byte-length bounds read by the Title rules: 4 to 14 on PC and 8 to 16 on
			// any other device.
			get { return Device == ZenmeNiaDeviceType.PC ? 14 : 16; }
		}

		[JsonIgnore]
		public int Min
		{
			get { return Device == ZenmeNiaDeviceType.PC ? 4 : 8; }
		}

		[JsonIgnore]
		public override ZenmeNiaDeviceType Device
		{
			get { return _Device; }
			set
			{
				SetProperty(ref _Device, value);
				// Assigning Device is the only shown path that registers the device-dependent
				// rules. An instance whose Device is never set gets attribute validation only.
				AddRules();
			}
		}

		public void AddRules()
		{
			// IsAddRule keeps the rules from being registered twice when Device is set again. Each
			// rule delegate reads Min, Max and Device when it is evaluated, so later device
			// changes still affect the checks.
			if (IsAddRule)
				return;
			IsAddRule = true;

			// Blank titles pass the length rules, because emptiness is reported by the Required
			// attribute instead.
			AddRule("Title", () => string.IsNullOrWhiteSpace(Title) || CommonHelper.GetUnicodeLength(Title) >= Min).WithMessage($"链接文字至少{Min}字节");
			AddRule("Title",
				() => string.IsNullOrWhiteSpace(Title) || CommonHelper.GetUnicodeLength(Title) <= Max).WithMessage($"链接文字不能超过{Max}字节");
			AddRule("Url", () => string.IsNullOrWhiteSpace(Url) || CommonHelper.IsAllowUrlType(Url)).WithMessage("链接网址文件类型不支持");
			// This limit counts characters with Length, unlike the Title rules, which use the
			// helper's byte length.
			AddRule("Url", () => string.IsNullOrWhiteSpace(Url) || Url.Length <= 1024).WithMessage("链接网址过长");
			// Only Mobile items also accept the user's mobile allow list. For other devices that
			// argument is null.
			AddRule("Url",
				() =>
					string.IsNullOrWhiteSpace(Url) ||
					CommonHelper.IsAllowDomain(Url, Global.CurrentUser.Website, Global.CurrentUser.AllowWebsite,
						Device == ZenmeNiaDeviceType.Mobile ? Global.CurrentUser.MobileAllowWebsite : null)).WithMessage("链接网址与注册信息网址不一致");
		}

		public ZenmeNiaSubLinkItemModel()
		{
		}

		static ZenmeNiaSubLinkItemModel()
		{
			NeedvalidatePropertyMap = new Dictionary<PropertyInfo, IEnumerable<ValidationAttribute>>();
			// This runs once per type, before first use, so every instance shares a single
			// reflection pass.
			ConfigValidateProperties<ZenmeNiaSubLinkItemModel>(NeedvalidatePropertyMap);
		}

		public override void ValidateAll()
		{
			foreach (var pair in NeedvalidatePropertyMap)
			{
				// The check uses each property's current value through reflection and files errors
				// under the property name.
				ValidateProperty(pair.Key.GetValue(this), pair.Value, pair.Key.Name);
			}
			// The composite error flag is recomputed from the error store, so bindings must be
			// told to re-read it after a full validation.
			RaisePropertyChanged(nameof(HasCompositedError));
		}

		public override object Clone()
		{
			// The clone is built through the property setters, so the copied Title and Url are
			// trimmed, normalized and validated again on the new instance.
			return new ZenmeNiaSubLinkItemModel { Title = Title, Url = Url };
		}
	}

	public class ZenmeNiaLinkItemModel : ZenmeNiaItemModel
	{
		private string _Title;
		private string _Url;
		private string _Desc;
		private ZenmeNiaDeviceType _Device;

		private static Dictionary<PropertyInfo, IEnumerable<ValidationAttribute>> NeedvalidatePropertyMap;

		[JsonProperty("title", Order = 2)]
		[Required(ErrorMessage = "链接文字不能为空")]
		public string Title
		{
			get { return _Title; }
			set
			{
				value = CommonHelper.TrimSpace(value);
				SetProperty(ref _Title, value);
				ValidateProperty(value);
			}
		}

		[JsonProperty("url", Order = 3)]
		[Required(ErrorMessage = "链接网址不能为空")]
		public string Url
		{
			get { return _Url; }
			set
			{
				value = CommonHelper.AddHttpPrefix(CommonHelper.TrimSpace(value));
				SetProperty(ref _Url, value);
				ValidateProperty(value);
			}
		}

		/// <summary>
		/// Desc must be 4 to 8 bytes and may not contain square brackets. It serializes as "dece"
		/// and is written first because of Order 1.
		/// </summary>
		[Required(ErrorMessage = "子链标签不能为空")]
		[MinByteLength(4, ErrorMessage = "子链标签至少{1}字节")]
		[MaxByteLength(8, ErrorMessage = "子链标签不能超过{1}字节")]
		[TagValidation(ErrorMessage = "子链标签不能输入“[”或“]”", Excludes = new[] { "[", "]" })]
		[JsonProperty("dece", Order = 1)]
		public string Desc
		{
			get { return _Desc; }
			set
			{
				value = CommonHelper.TrimSpace(value);
				SetProperty(ref _Desc, value);
				ValidateProperty(value);
			}
		}

		[JsonIgnore]
		public int Max
		{
			// The bounds here are 15 to 76 bytes on PC and 12 to 50 on any other device.
			get { return Device == ZenmeNiaDeviceType.PC ? 76 : 50; }
		}

		[JsonIgnore]
		public int Min
		{
			get { return Device == ZenmeNiaDeviceType.PC ? 15 : 12; }
		}

		[JsonIgnore]
		public override ZenmeNiaDeviceType Device
		{
			get { return _Device; }
			set
			{
				SetProperty(ref _Device, value);
				AddRules();
			}
		}

		public void AddRules()
		{
			if (IsAddRule)
				return;
			IsAddRule = true;

			AddRule("Title", () => string.IsNullOrWhiteSpace(Title) || CommonHelper.GetUnicodeLength(Title) >= Min).WithMessage($"链接文字至少{Min}字节");
			AddRule("Title",
				() => string.IsNullOrWhiteSpace(Title) || CommonHelper.GetUnicodeLength(Title) <= Max).WithMessage($"链接文字不能超过{Max}字节");
			AddRule("Url", () => string.IsNullOrWhiteSpace(Url) || CommonHelper.IsAllowUrlType(Url)).WithMessage("链接网址文件类型不支持");
			AddRule("Url", () => string.IsNullOrWhiteSpace(Url) || Url.Length <= 1024).WithMessage("链接网址过长");
			AddRule("Url",
				() =>
					string.IsNullOrWhiteSpace(Url) ||
					CommonHelper.IsAllowDomain(Url, Global.CurrentUser.Website, Global.CurrentUser.AllowWebsite,
						Device == ZenmeNiaDeviceType.Mobile ? Global.CurrentUser.MobileAllowWebsite : null)).WithMessage("链接网址与注册信息网址不一致");
		}

		static ZenmeNiaLinkItemModel()
		{
			NeedvalidatePropertyMap = new Dictionary<PropertyInfo, IEnumerable<ValidationAttribute>>();
			ConfigValidateProperties<ZenmeNiaLinkItemModel>(NeedvalidatePropertyMap);
		}

		public override void ValidateAll()
		{
			foreach (var pair in NeedvalidatePropertyMap)
			{
				ValidateProperty(pair.Key.GetValue(this), pair.Value, pair.Key.Name);
			}
		}

		public override object Clone()
		{
			return new ZenmeNiaLinkItemModel { Title = Title, Url = Url, Desc = Desc };
		}

		public ZenmeNiaLinkItemModel()
		{
		}
	}

	/// <summary>
	/// Base for all item types, providing a composite error key, a device slot and the one-time
	/// rule flag.
	/// </summary>
	public class ZenmeNiaItemModel : ValidatableBindableBase, IZenmeNiaItemModel, ICloneable
	{
		[JsonIgnore]
		public virtual object CompositedValidateProperty
		{
			// Returns the item itself and serves as the key under which cross-field errors are
			// stored.
			get { return this; }
		}

		[JsonIgnore]
		public bool HasCompositedError
		{
			// The flag is true when at least one error is stored under the composite key.
			get { return GetErrors(nameof(CompositedValidateProperty)).Cast<ValidationResult>().Count() > 0; }
		}

		[JsonIgnore]
		public virtual ZenmeNiaDeviceType Device { get; set; }

		[JsonIgnore]
		protected bool IsAddRule { get; set; }

		public virtual object Clone()
		{
			return MemberwiseClone();
		}

		public IEnumerable<string> GetComposedErrors()
		{
			// The null-conditional means null is returned, not an empty sequence, when the store
			// has nothing for the key.
			return GetErrors(nameof(CompositedValidateProperty))?.Cast<ValidationResult>()
				.Select(t => t.ErrorMessage);
		}

		public override void ValidateAll()
		{
			base.ValidateAll();
			RaisePropertyChanged(nameof(HasCompositedError));
		}

		/// <summary>
		/// Walks the public properties of the given type, including inherited attributes. It adds
		/// to the map only the properties with at least one ValidationAttribute, so plain
		/// properties are never validated.
		/// </summary>
		public static void ConfigValidateProperties<TZenmeNiaItemModel>(Dictionary<PropertyInfo, IEnumerable<ValidationAttribute>> needvalidatePropertyMap)
		{
			#region 获取验证属性

			foreach (var propertyInfo in typeof(TZenmeNiaItemModel).GetProperties())
			{
				var attributes = propertyInfo.GetCustomAttributes(true);
				var validationAttributes = new List<ValidationAttribute>();
				foreach (var attribute in attributes)
				{
					if (attribute is ValidationAttribute)
					{
						validationAttributes.Add(attribute as ValidationAttribute);
					}
				}
				if (validationAttributes.Count > 0)
				{
					needvalidatePropertyMap.Add(propertyInfo, validationAttributes);
				}
			}

			#endregion
		}
	}

	public class ZenmeNiaModel<T> : ZenmeNiaModel where T : ZenmeNiaItemModel
	{
		private ObservableCollection<T> _List;

		public ObservableCollection<T> List
		{
			get { return _List; }
			set { SetProperty(ref _List, value); }
		}

		public static void ParseJson(ZenmeNiaModel<T> model)
		{
			// Blank Data leaves List untouched, so a previous List survives.
			if (string.IsNullOrWhiteSpace(model.Data))
				return;
			model.List = JsonConvert.DeserializeObject<ObservableCollection<T>>(model.Data);
			if (model.List != null && model.List.Count > 0)
			{
				foreach (var item in model.List)
				{
					// Setting Device on each item is what registers its device rules.
					item.Device = model.Device;
				}
			}

			if (model.AdType == ZenmeNiaTypeWithoutAll.Guide && model.List != null && model.List.Count != 0)
			{
				for (var i = 0; i < model.List.Count; i++)
				{
					var guideItemModel = model.List[i] as ZenmeNiaGuideItemModel;
					if (guideItemModel != null && guideItemModel.SubLinkItems != null)
					{
						foreach (var subLinkItem in guideItemModel.SubLinkItems)
						{
							// Sub-links take the parent item's Device, which the loop above has
							// just copied from the container.
							subLinkItem.Device = guideItemModel.Device;
						}
					}
				}
			}

			if (model.AdType == ZenmeNiaTypeWithoutAll.ShortGuide && model.List != null && model.List.Count != 0)
			{
				for (var i = 0; i < model.List.Count; i++)
				{
					var shortGuideItemModel = model.List[i] as ZenmeNiaShortGuideItemModel;
					if (shortGuideItemModel != null && shortGuideItemModel.SubLinkItems != null)
					{
						foreach (var subLinkItem in shortGuideItemModel.SubLinkItems)
						{
							subLinkItem.Device = shortGuideItemModel.Device;
						}
					}
				}
			}

			if (model.AdType == ZenmeNiaTypeWithoutAll.LaimgSublinks && model.List != null && model.List.Count != 0)
			{
				for (var i = 0; i < model.List.Count; i++)
				{
					var item = model.List[i] as ZenmeNiaLaimgSublinksItemModel;
					if (item != null && item.SubLinkItems != null)
					{
						foreach (var subLinkItem in item.SubLinkItems)
						{
							subLinkItem.Device = item.Device;
						}
					}
				}
			}

			// Brand promotion content uses only the first item.
			if (model.AdType == ZenmeNiaTypeWithoutAll.BrandPromotion)
			{
				if (model.List?.Count > 0)
				{
					{
						var item = model.List[0] as ZenmeNiaBrandPromotionItemModel;
						if (item != null)
						{
							const int defaultCount = 4;

							var count = item.PromotionTabLinks.Count;
							var addCount = 0;
							// Tabs are padded to five. Three tabs get two new ones with TabIndex 3
							// and 4; four tabs get one with TabIndex 3. Any other count is left as
							// is.
							if (count == defaultCount - 1)
							{
								addCount = 2;
							}
							else if (count == defaultCount)
							{
								addCount = 1;
							}

							for (var i = 0; i < addCount; i++)
							{
								var temp = new PromotionTabLink
								{
									TabIndex = i == 0 ? 3 : 4,
									SubLinkItems = new ObservableCollection<PromotionSublinkItem>(Enumerable.Range(0, defaultCount).Select(_ => new PromotionSublinkItem()))
								};
								item.PromotionTabLinks.Add(temp);
							}
						}
					}
				}
			}

			if (model.AdType == ZenmeNiaTypeWithoutAll.BrandProduct)
			{
				if (model.List?.Count > 0)
				{
					{
						var item = model.List[0] as ZenmeNiaBrandProductItemModel;
						if (item != null)
						{
							const int defaultCount = 4;

							var count = item.ProductTabLinks.Count;
							var addCount = 0;
							if (count == defaultCount - 1)
							{
								addCount = 2;
							}
							else if (count == defaultCount)
							{
								addCount = 1;
							}

							for (var i = 0; i < addCount; i++)
							{
								var temp = new ProductTabLink
								{
									TabIndex = i == 0 ? 3 : 4,
									Link_str1 = new ObservableCollection<string>(Enumerable.Repeat(string.Empty, defaultCount / 2)),
									Link_str2 = new ObservableCollection<string>(Enumerable.Repeat(string.Empty, defaultCount / 2))
								};
								item.ProductTabLinks.Add(temp);
							}
						}
					}
				}
			}

		}

		public void ToJson()
		{
			// A null or empty List leaves Data unchanged.
			if (List != null && List.Count > 0)
			{
				if (AdType == ZenmeNiaTypeWithoutAll.BrandPromotion ||
				    AdType == ZenmeNiaTypeWithoutAll.BrandProduct)
				{
					BrandBeforeToJsonDeal();
				}
				else
				{
					// Non-brand types serialize the whole list as a JSON array.
					Data = JsonConvert.SerializeObject(List);
				}
			}
		}

		private void BrandBeforeToJsonDeal()
		{
			// The first item is cloned before tab cleanup, so the editing list is not trimmed
			// through this path.
			var itemModel = List[0].Clone();
			// Dispatcher.Invoke runs the delegate synchronously on the UI thread, so Data is
			// already set when ToJson returns.
			System.Windows.Application.Current.Dispatcher.Invoke(() =>
			{
				var promotionItemModel = itemModel as ZenmeNiaBrandPromotionItemModel;
				if (promotionItemModel != null)
				{
					CleanEmptyTabs(promotionItemModel.PromotionTabLinks);
					Data = SerializeSingleItem(promotionItemModel);
					return;
				}

				var productItemModel = itemModel as ZenmeNiaBrandProductItemModel;
				if (productItemModel != null)
				{
					CleanEmptyTabs(productItemModel.ProductTabLinks);
					Data = SerializeSingleItem(productItemModel);
					return;
				}
			});
		}

		private void CleanEmptyTabs<P>(ObservableCollection<P> tabList) where P : class
		{
			// The loop runs backwards so that RemoveAt never shifts an index not yet visited.
			for (var i = tabList.Count - 1; i >= 0; i--)
			{
				var itemTab = tabList[i];
				// TabName is looked up by reflection. If P has no such property, nothing is
				// removed.
				var tabName = typeof(P).GetProperty("TabName");
				// Only tabs with a blank TabName are removed.
				if (tabName != null && string.IsNullOrWhiteSpace(tabName.GetValue(itemTab) as string))
				{
					tabList.RemoveAt(i);
				}
			}
		}

		private string SerializeSingleItem<P>(P item)
		{
			// Wrapping the item in a one-element collection keeps the JSON an array, the same
			// shape ParseJson deserializes.
			ObservableCollection<P> oc = new ObservableCollection<P> { item };
			return JsonConvert.SerializeObject(oc);
		}

		public Tuple<bool, IEnumerable<string>> Validate(bool onlyComposed = false, bool isExist = true)
		{
			return ZenmeNiaValidator.Validate(this, onlyComposed, isExist);
		}

		public override void RestoreToOriginal()
		{
			base.RestoreToOriginal();
			// After the base restores the stored fields, Data is parsed again so that List matches
			// the restored content.
			ParseJson(this);
		}

		public static ZenmeNiaModel<T> CopyFromAdZenmeNia(AdZenmeNia model, bool needParseJson = true)
		{
			// A null source gives null. Otherwise numeric fields are cast to their enum types, and
			// group and plan titles are not copied.
			if (model == null)
				return null;
			ZenmeNiaModel<T> zenmeNia = new ZenmeNiaModel<T>()
			{
				AdZenmeNiaID = model.AdZenmeNiaID,
				AdGroupID = model.AdGroupID,
				AdGroupLocalID = model.AdGroupLocalID,
				AdPlanID = model.AdPlanID,
				AdPlanLocalID = model.AdPlanLocalID,
				AdType = (ZenmeNiaTypeWithoutAll)model.AdType,
				AdUserID = model.AdUserID,
				Data = model.Data,
				DataBackup = model.DataBackup,
				Device = (ZenmeNiaDeviceType)model.Device,
				DisplayStatus = (ZenmeniaDisplayStatus?)model.DisplayStatus,
				Errors = model.Errors,
				ID = model.ID,
				IsError = model.IsError,
				LocalStatus = (LocalOperateState?)model.LocalStatus,
				LocalUpdateTime = model.LocalUpdateTime,
				Status = (EnableState?)model.Status,
				StatusBackup = (EnableState?)model.StatusBackup,
				Title = model.Title,
				TitleBackup = model.TitleBackup
			};
			// Callers can skip parsing when only the header fields are needed. List then stays
			// null until ParseJson runs.
			if (needParseJson)
				ParseJson(zenmeNia);
			return zenmeNia;
		}

		public static ZenmeNiaModel<T> CopyFromZenmeNiaMode(ZenmeNiaModel model, bool needParseJson = true)
		{
			if (model == null)
				return null;
			// Unlike the copy from AdZenmeNia, this also copies the group and plan titles, and
			// enum values are assigned without casts.
			ZenmeNiaModel<T> zenmeNia = new ZenmeNiaModel<T>()
			{
				AdZenmeNiaID = model.AdZenmeNiaID,
				AdGroupID = model.AdGroupID,
				AdGroupLocalID = model.AdGroupLocalID,
				AdGroupTitle = model.AdGroupTitle,
				AdPlanID = model.AdPlanID,
				AdPlanLocalID = model.AdPlanLocalID,
				AdPlanTitle = model.AdPlanTitle,
				AdType = model.AdType,
				AdUserID = model.AdUserID,
				Data = model.Data,
				DataBackup = model.DataBackup,
				Device = model.Device,
				DisplayStatus = model.DisplayStatus,
				Errors = model.Errors,
				ID = model.ID,
				IsError = model.IsError,
				LocalStatus = model.LocalStatus,
				LocalUpdateTime = model.LocalUpdateTime,
				Status = model.Status,
				StatusBackup = model.StatusBackup,
				Title = model.Title,
				TitleBackup = model.TitleBackup
			};
			if (needParseJson)
				ParseJson(zenmeNia);
			return zenmeNia;
		}
	}
}
