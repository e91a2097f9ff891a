/*
 * Edit model for a product item with two kinds of child rows: tab links, written to JSON as
 * "Tab2Links", and bottom URLs, written as "bottomurl". The parent watches each bottom URL item's
 * HasErrors through collection and item events, so ShouldShowBottomRedDot stays current. Tab links
 * are checked only when ValidateAll runs. ValidateAll validates each child, gathers the child
 * errors into one entry per collection on the parent's ErrorsContainer, and then calls the base
 * validation. ProductTabLink trims and prefixes its inputs in its setters and validates each
 * change. It stores its two sub-link titles per group at positions 0 and 1 of a string list.
 */
using Microsoft.Practices.ObjectBuilder2;
using Newtonsoft.Json;
using EvroVo.Common.Utils;
using EvroVo.Common.Validation;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.Linq;

namespace EvroVo.Domain.Models.Ad.ZenmeNia
{
    public class ZenmeNiaBrandProductItemModel : ZenmeNiaItemModel
    {
        private ObservableCollection<ProductTabLink> productTabLinks;
        [JsonProperty("Tab2Links", Order = 1)]
        public ObservableCollection<ProductTabLink> ProductTabLinks
        {
            get
            {
                return productTabLinks;
            }
            // The setter assigns the field directly, so it raises no change notification and hooks
            // no events, unlike BottomUrl.
            set
            {
                productTabLinks = value;
            }
        }

        private ObservableCollection<ProductBottomUrl> bottomUrl;
        [JsonProperty("bottomurl", Order = 2)]
        public ObservableCollection<ProductBottomUrl> BottomUrl
        {
            get
            {
                return bottomUrl;
            }

            set
            {
                // The new collection's events are hooked only when SetProperty reports a change.
                // The red dot is then re-raised because it is derived from the new collection.
                if (SetProperty(ref bottomUrl, value))
                {
                    SubscribeToItemChanges(bottomUrl);
                    RaisePropertyChanged(nameof(ShouldShowBottomRedDot));
                }
            }
        }

        [JsonIgnore]
        public bool ShouldShowBottomRedDot
        {
            get
            {
                // The property is read once; a null or empty collection yields false, and a single
                // item with errors is enough to yield true.
                var source = BottomUrl;

                return source != null && source.Any(i => i.HasErrors);
            }
        }



        /// <summary>
        /// Wires two levels: CollectionChanged attaches the item handler to added items and
        /// detaches it from removed ones, and items already in the collection are hooked directly.
        /// Both paths end in a red-dot notification. A null collection is ignored, so BottomUrl may
        /// be set to null.
        /// </summary>
        private void SubscribeToItemChanges(ObservableCollection<ProductBottomUrl> collection)
        {
            if (collection == null)
            {
                return;
            }

            collection.CollectionChanged += (s, e) =>
            {
                if (e.NewItems != null)
                {
                    foreach (ProductBottomUrl i in e.NewItems)
                        i.PropertyChanged += OnBottomUrlItemChanged;
                }
                if (e.OldItems != null)
                {
                    foreach (ProductBottomUrl i in e.OldItems)
                        i.PropertyChanged -= OnBottomUrlItemChanged;
                }

                // Raised on every collection change, because adding or removing an item can change
                // whether any item has errors even when no item property changes.
                RaisePropertyChanged(nameof(ShouldShowBottomRedDot));
            };

            foreach (var item in collection)
            {
                item.PropertyChanged += OnBottomUrlItemChanged;
            }
        }

        /// <summary>
        /// nameof yields just "HasErrors", so this relays the HasErrors change of a
        /// ProductBottomUrl item and ignores all its other property changes.
        /// </summary>
        private void OnBottomUrlItemChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(ProductTabLink.HasErrors))
            {
                RaisePropertyChanged(nameof(ShouldShowBottomRedDot));
            }
        }

        public override object Clone()
        {
            // The empty collections go through the setters, so the copy's BottomUrl events are
            // hooked before items are added. Adding through the fields below still fires them,
            // because the field and the property hold the same collection.
            var newProduct = new ZenmeNiaBrandProductItemModel()
            {
                ProductTabLinks = new ObservableCollection<ProductTabLink>(),
                BottomUrl = new ObservableCollection<ProductBottomUrl>(),
            };

            // Each child is copied through its own Clone. A null source collection leaves the copy
            // with an empty collection, not null.
            if (ProductTabLinks != null)
            {
                ProductTabLinks.ForEach(subItem =>
                {
                    newProduct.productTabLinks.Add(subItem.Clone() as ProductTabLink);
                });
            }
            if (BottomUrl != null)
            {
                BottomUrl.ForEach(subItem =>
                {
                    newProduct.bottomUrl.Add(subItem.Clone() as ProductBottomUrl);
                });
            }
            // Only the two collections are filled here; this method sets no other member of the
            // new item.
            return newProduct;
        }

        /// <summary>
        /// Child rows are validated first, so their HasErrors and Errors are current when they are
        /// copied up. A null collection is skipped entirely, which leaves any earlier errors under
        /// its key in place.
        /// </summary>
        public override void ValidateAll()
        {
            if (ProductTabLinks != null)
            {
                List<System.ComponentModel.DataAnnotations.ValidationResult> errorList = new List<System.ComponentModel.DataAnnotations.ValidationResult>();

                for (int i = 0; i < ProductTabLinks.Count; i++)
                {
                    var tab = this.ProductTabLinks[i];
                    bool shouldValidateTab = false;
                    // Here list position, not TabIndex, decides: the first three rows are always
                    // validated. From position 3 on, a row is validated only if at least one of
                    // its twelve fields is non-blank. Example: with five rows, where row 3 is all
                    // blank and row 4 has only Desc1 = "abc", row 3 ends with no errors, while row
                    // 4 is validated against every rule.
                    if (i < 3)
                    {
                        shouldValidateTab = true;
                    }
                    else
                    {
                        // Clearing comes before the blank check, so a row emptied after an earlier
                        // failure no longer carries its old errors.
                        tab.ErrorsContainer.ClearErrors("TabName");
                        tab.ErrorsContainer.ClearErrors("TabUrl");
                        tab.ErrorsContainer.ClearErrors("Desc1");
                        tab.ErrorsContainer.ClearErrors("Url1");
                        tab.ErrorsContainer.ClearErrors("Iurl1");
                        tab.ErrorsContainer.ClearErrors("Desc2");
                        tab.ErrorsContainer.ClearErrors("Url2");
                        tab.ErrorsContainer.ClearErrors("Iurl2");
                        tab.ErrorsContainer.ClearErrors("Link1Title1");
                        tab.ErrorsContainer.ClearErrors("Link1Title2");
                        tab.ErrorsContainer.ClearErrors("Link2Title1");
                        tab.ErrorsContainer.ClearErrors("Link2Title2");

                        shouldValidateTab = (!string.IsNullOrWhiteSpace(tab.TabName) ||
                                             !string.IsNullOrWhiteSpace(tab.TabUrl) ||
                                             !string.IsNullOrWhiteSpace(tab.Desc1) ||
                                             !string.IsNullOrWhiteSpace(tab.Url1) ||
                                             !string.IsNullOrWhiteSpace(tab.Iurl1) ||
                                             !string.IsNullOrWhiteSpace(tab.Desc2) ||
                                             !string.IsNullOrWhiteSpace(tab.Url2) ||
                                             !string.IsNullOrWhiteSpace(tab.Iurl2) ||
                                             !string.IsNullOrWhiteSpace(tab.Link1Title1) ||
                                             !string.IsNullOrWhiteSpace(tab.Link1Title2) ||
                                             !string.IsNullOrWhiteSpace(tab.Link2Title1) ||
                                             !string.IsNullOrWhiteSpace(tab.Link2Title2));
                    }

                    if (shouldValidateTab)
                    {
                        tab.ValidateAll();

                        if (tab.HasErrors)
                        {
                            // Each child error is wrapped in a ValidationResult, so all rows'
                            // errors can sit together under the single key ProductTabLinks.
                            errorList.AddRange(tab.Errors.Select(e => new ValidationResult(e)));
                        }
                    }
                }

                // When no row has errors the key is cleared; otherwise the new list replaces what
                // was there, so errors from a row fixed since the last run do not linger.
                if (errorList.Count == 0)
                {
                    this.ErrorsContainer.ClearErrors(nameof(ProductTabLinks));
                }
                else
                {
                    this.ErrorsContainer.SetErrors(nameof(ProductTabLinks), errorList);
                }
            }

            if (BottomUrl != null)
            {
                List<System.ComponentModel.DataAnnotations.ValidationResult> errorLst = new List<System.ComponentModel.DataAnnotations.ValidationResult>();

                // Unlike tab links, every bottom URL row is validated, with no exemption for blank
                // rows.
                BottomUrl.ForEach(item =>
                {
                    item.ValidateAll();
                    if (item.HasErrors)
                    {
                        errorLst.AddRange(item.Errors.Select(e => new ValidationResult(e)));
                    }
                });

                if (errorLst.Count == 0)
                {
                    this.ErrorsContainer.ClearErrors(nameof(BottomUrl));
                }
                else
                {
                    this.ErrorsContainer.SetErrors(nameof(BottomUrl), errorLst);
                }
            }

            // Base validation runs last, after both collection keys have been set or cleared.
            base.ValidateAll();
        }
    }

    /// <summary>
    /// One tab row: a tab name and URL, plus two groups that each hold a description, a link URL,
    /// an image URL and two sub-link titles. The titles have no fields of their own; they are read
    /// and written at positions 0 and 1 of Link_str1 or Link_str2, and those lists are what go to
    /// JSON.
    /// </summary>
    public class ProductTabLink : ValidatableBindableBase, ICloneable
    {
        #region Construct
        /// <summary>
        /// Rules are registered here, so every instance, clones included, validates with the same
        /// rule set.
        /// </summary>
        public ProductTabLink()
        {
            AddRules();
        }

        #endregion

        #region Private Fields
        private string tabName;
        private string tabUrl;
        private string url1;
        private string iurl1;
        private string desc1;
        private ObservableCollection<string> link_str1 = new ObservableCollection<string>();
        private string url2;
        private string iurl2;
        private string desc2;
        private ObservableCollection<string> link_str2 = new ObservableCollection<string>();
        private bool isSelected = false;
        /// <summary>
        /// Defaults to 0, which ShouldValidate treats like any index other than 3 or 4, so a new
        /// tab validates every change until TabIndex is set.
        /// </summary>
        private int tabIndex = 0;
        #endregion

        #region Public Properties
        /// <summary>
        /// Excluded from JSON. Setting it does not revalidate the fields, so a change to 3 or 4
        /// takes effect only on the next field setter.
        /// </summary>
        [JsonIgnore]
        public int TabIndex
        {
            get
            {
                return tabIndex;
            }
            set
            {
                this.SetProperty(ref tabIndex, value);
            }
        }

        [JsonIgnore]
        public bool ShouldValidate
        {
            get
            {
                // True for any TabIndex other than 3 and 4; for 3 or 4 it is true only when at
                // least one of the twelve fields is non-blank. Example: TabIndex 3 with every
                // field blank gives false, so setters clear errors instead of validating, and
                // typing a tab name then flips it to true. This check uses TabIndex, while the
                // parent's ValidateAll uses list position.
                return !(TabIndex == 3 || TabIndex == 4) || (!string.IsNullOrWhiteSpace(this.TabName) ||
                                                             !string.IsNullOrWhiteSpace(this.TabUrl) ||
                                                             !string.IsNullOrWhiteSpace(this.Desc1) ||
                                                             !string.IsNullOrWhiteSpace(this.Url1) ||
                                                             !string.IsNullOrWhiteSpace(this.Iurl1) ||
                                                             !string.IsNullOrWhiteSpace(this.Link1Title1) ||
                                                             !string.IsNullOrWhiteSpace(this.Link1Title2) ||
                                                             !string.IsNullOrWhiteSpace(this.Desc2) ||
                                                             !string.IsNullOrWhiteSpace(this.Url2) ||
                                                             !string.IsNullOrWhiteSpace(this.Iurl2) ||
                                                             !string.IsNullOrWhiteSpace(this.Link2Title1) ||
                                                             !string.IsNullOrWhiteSpace(this.Link2Title2));
            }
        }
        [JsonIgnore]
        public bool IsSelected
        {
            get
            {
                return isSelected;
            }
            set
            {
                this.SetProperty(ref isSelected, value);
            }
        }

        /// <summary>
        /// JSON fields are written in Order: tab, url, desc1, url1, link_str1, iurl1, desc2, url2,
        /// link_str2, iurl2. The title properties are JsonIgnore and reach JSON only through the
        /// two lists.
        /// </summary>
        [JsonProperty("tab", Order = 1)]
        [Required(ErrorMessage = "标签名称不能为空")]
        public string TabName
        {
            get
            {
                return tabName;
            }

            set
            {
                // The value is stored before validation because the rules in AddRules read
                // this.TabName rather than the argument. A blank optional tab clears all twelve
                // field keys instead of validating.
                value = CommonHelper.TrimSpace(value);

                SetProperty(ref tabName, value);
                if (ShouldValidate)
                {
                    ValidateProperty(value);
                }
                else
                {
                    ClearContainerErrors();
                }
            }
        }

        [JsonProperty("url", Order = 2)]
        [Required(ErrorMessage = "标签链接不能为空")]
        public string TabUrl
        {
            get
            {
                return tabUrl;
            }

            set
            {
                // The value is trimmed first and then passed to AddHttpPrefix; the stored result
                // is what the URL rules and JSON see.
                value = CommonHelper.AddHttpPrefix(CommonHelper.TrimSpace(value));

                SetProperty(ref tabUrl, value);
                if (ShouldValidate)
                {
                    ValidateProperty(value);
                }
                else
                {
                    ClearContainerErrors();
                }
            }
        }

        [JsonProperty("desc1", Order = 3)]
        [Required(ErrorMessage = "组1描述不能为空")]
        public string Desc1
        {
            get
            {
                return desc1;
            }

            set
            {
                value = CommonHelper.TrimSpace(value);
                SetProperty(ref desc1, value);
                if (ShouldValidate)
                {
                    ValidateProperty(value);
                }
                else
                {
                    ClearContainerErrors();
                }
            }
        }

        [JsonProperty("url1", Order = 4)]
        [Required(ErrorMessage = "组1链接不能为空")]
        public string Url1
        {
            get
            {
                return url1;
            }

            set
            {
                // Same trim-then-prefix path as TabUrl.
                value = CommonHelper.AddHttpPrefix(CommonHelper.TrimSpace(value));

                SetProperty(ref url1, value);
                if (ShouldValidate)
                {
                    ValidateProperty(value);
                }
                else
                {
                    ClearContainerErrors();
                }
            }
        }

        [JsonProperty("link_str1", Order = 5)]
        public ObservableCollection<string> Link_str1 { get => link_str1; set => link_str1 = value; }

        [JsonIgnore]
        [Required(ErrorMessage = "组1子链1文字不能为空")]
        public string Link1Title1
        {
            get
            {
                // An empty list reads as an empty string, which counts as blank for ShouldValidate
                // and the rules.
                return (Link_str1.Count > 0) ? Link_str1[0] : string.Empty;
            }
            set
            {
                value = CommonHelper.TrimSpace(value);
                // Writes index 0, creating it if the list is empty. RaisePropertyChanged is called
                // by hand because there is no backing field to pass to SetProperty.
                if (this.Link_str1.Count == 0)
                {
                    this.Link_str1.Add(value);
                }
                else
                {
                    this.Link_str1[0] = value;
                }

                RaisePropertyChanged(nameof(Link1Title1));

                if (ShouldValidate)
                {
                    ValidateProperty(value);
                }
                else
                {
                    ClearContainerErrors();
                }
            }
        }

        [JsonIgnore]
        [Required(ErrorMessage = "组1子链2文字不能为空")]
        public string Link1Title2
        {
            get
            {
                return (Link_str1.Count > 1) ? Link_str1[1] : string.Empty;
            }

            set
            {
                value = CommonHelper.TrimSpace(value);
                // Pads with empty strings until index 1 exists. Example: an empty list becomes
                // ["", value], so Link1Title1 then reads "" and is blank; a list ["a"] becomes
                // ["a", value].
                if (Link_str1.Count < 2)
                {
                    while (Link_str1.Count <= 1)
                    {
                        this.Link_str1.Add(string.Empty);
                    }
                }
                this.Link_str1[1] = value;
                RaisePropertyChanged(nameof(Link1Title2));

                if (ShouldValidate)
                {
                    ValidateProperty(value);
                }
                else
                {
                    ClearContainerErrors();
                }
            }
        }

        /// <summary>
        /// Clears the errors of all twelve fields, not only the one being set. It then forces
        /// HasErrors to false and announces it, so bindings drop the error marks for the whole row.
        /// </summary>
        private void ClearContainerErrors()
        {
            this.ErrorsContainer.ClearErrors("TabName");
            this.ErrorsContainer.ClearErrors("TabUrl");
            this.ErrorsContainer.ClearErrors("Desc1");
            this.ErrorsContainer.ClearErrors("Url1");
            this.ErrorsContainer.ClearErrors("Iurl1");
            this.ErrorsContainer.ClearErrors("Desc2");
            this.ErrorsContainer.ClearErrors("Url2");
            this.ErrorsContainer.ClearErrors("Iurl2");
            this.ErrorsContainer.ClearErrors("Link1Title1");
            this.ErrorsContainer.ClearErrors("Link1Title2");
            this.ErrorsContainer.ClearErrors("Link2Title1");
            this.ErrorsContainer.ClearErrors("Link2Title2");

            HasErrors = false;
            RaisePropertyChanged(nameof(HasErrors));
        }

        [JsonProperty("iurl1", Order = 6)]
        [Required(ErrorMessage = "组1图片不能为空")]
        public string Iurl1
        {
            get
            {
                return iurl1;
            }

            set
            {
                // Image URLs are not trimmed or prefixed. HasSetIurl1 depends on this value, so
                // its change is raised by hand.
                SetProperty(ref iurl1, value);
                RaisePropertyChanged(nameof(HasSetIurl1));

                if (ShouldValidate)
                {
                    ValidateProperty(value);
                }
                else
                {
                    ClearContainerErrors();
                }
            }
        }

        [JsonIgnore]
        public bool HasSetIurl1
        {
            get
            {
                // Uses IsNullOrEmpty, so a whitespace-only value counts as set here even though
                // ShouldValidate treats it as blank.
                return !string.IsNullOrEmpty(this.Iurl1);
            }
        }

        [JsonProperty("desc2", Order = 7)]
        [Required(ErrorMessage = "组2描述不能为空")]
        public string Desc2
        {
            get
            {
                return desc2;
            }

            set
            {
                value = CommonHelper.TrimSpace(value);
                SetProperty(ref desc2, value);
                if (ShouldValidate)
                {
                    ValidateProperty(value);
                }
                else
                {
                    ClearContainerErrors();
                }
            }
        }

        [JsonProperty("url2", Order = 8)]
        [Required(ErrorMessage = "组2链接不能为空")]
        public string Url2
        {
            get
            {
                return url2;
            }

            set
            {
                // Same trim-then-prefix path as TabUrl.
                value = CommonHelper.AddHttpPrefix(CommonHelper.TrimSpace(value));

                SetProperty(ref url2, value);
                if (ShouldValidate)
                {
                    ValidateProperty(value);
                }
                else
                {
                    ClearContainerErrors();
                }
            }
        }

        [JsonProperty("link_str2", Order = 9)]
        public ObservableCollection<string> Link_str2 { get => link_str2; set => link_str2 = value; }

        [JsonIgnore]
        [Required(ErrorMessage = "组2子链1文字不能为空")]
        public string Link2Title1
        {
            get
            {
                return (Link_str2.Count > 0) ? Link_str2[0] : string.Empty;
            }
            set
            {
                value = CommonHelper.TrimSpace(value);
                // Writes index 0 of Link_str2, creating it if the list is empty, as Link1Title1
                // does for group 1.
                if (this.Link_str2.Count == 0)
                {
                    this.Link_str2.Add(value);
                }
                else
                {
                    this.Link_str2[0] = value;
                }

                RaisePropertyChanged(nameof(Link2Title1));

                if (ShouldValidate)
                {
                    ValidateProperty(value);
                }
                else
                {
                    ClearContainerErrors();
                }
            }
        }

        [JsonIgnore]
        [Required(ErrorMessage = "组2子链2文字不能为空")]
        public string Link2Title2
        {
            get
            {
                return (Link_str2.Count > 1) ? Link_str2[1] : string.Empty;
            }

            set
            {
                value = CommonHelper.TrimSpace(value);
                // Pads Link_str2 with empty strings until index 1 exists; for example, an empty
                // list becomes ["", value].
                if (Link_str2.Count < 2)
                {
                    while (Link_str2.Count <= 1)
                    {
                        this.Link_str2.Add(string.Empty);
                    }
                }
                this.Link_str2[1] = value;
                RaisePropertyChanged(nameof(Link2Title2));

                if (ShouldValidate)
                {
                    ValidateProperty(value);
                }
                else
                {
                    ClearContainerErrors();
                }
            }
        }

        [JsonProperty("iurl2", Order = 10)]
        [Required(ErrorMessage = "组2图片不能为空")]
        public string Iurl2
        {
            get
            {
                return iurl2;
            }

            set
            {
                // Stored unchanged, like Iurl1, with HasSetIurl2 re-raised by hand.
                SetProperty(ref iurl2, value);
                RaisePropertyChanged(nameof(HasSetIurl2));

                if (ShouldValidate)
                {
                    ValidateProperty(value);
                }
                else
                {
                    ClearContainerErrors();
                }
            }
        }

        [JsonIgnore]
        public bool HasSetIurl2
        {
            get
            {
                return !string.IsNullOrEmpty(this.Iurl2);
            }
        }

        [JsonIgnore]
        protected bool IsAddRule { get; set; }

        #endregion

        #region Public Mehtods

        public void AddRules()
        {
            // IsAddRule makes repeated calls do nothing, so each rule is registered once per
            // instance.
            if (IsAddRule)
            {
                return;
            }

            IsAddRule = true;
            // Every rule passes on a blank value, which leaves emptiness to the Required
            // attributes. Non-blank text is checked with CommonHelper.GetUnicodeLength: tab name 6
            // to 10, descriptions 12 to 20, sub-link titles 4 to 16. URLs are checked for type, a
            // 1024-character limit on string Length, and domain. Iurl1 and Iurl2 get no rules
            // here.
            base.AddRule(nameof(TabName), () => string.IsNullOrWhiteSpace(this.TabName) || CommonHelper.GetUnicodeLength(this.TabName) >= 6).WithMessage(string.Format("标签名称至少{0}字节", 6));
            base.AddRule(nameof(TabName), () => string.IsNullOrWhiteSpace(this.TabName) || CommonHelper.GetUnicodeLength(this.TabName) <= 10).WithMessage(string.Format("标签名称不能超过{0}字节", 10));
            base.AddRule(nameof(TabUrl), () => string.IsNullOrWhiteSpace(this.TabUrl) || CommonHelper.IsAllowUrlType(this.TabUrl)).WithMessage("标签链接文件类型不支持");
            base.AddRule(nameof(TabUrl), () => string.IsNullOrWhiteSpace(this.TabUrl) || this.TabUrl.Length <= 1024).WithMessage("标签链接过长");
            // Global.CurrentUser is read each time this rule runs, not when it is added, so the
            // user's Website and AllowWebsite at validation time decide the result.
            base.AddRule(nameof(TabUrl), () => string.IsNullOrWhiteSpace(this.TabUrl) || CommonHelper.IsAllowDomain(this.TabUrl, Global.CurrentUser.Website, Global.CurrentUser.AllowWebsite, null)).WithMessage("标签链接与注册信息网址不一致");
            base.AddRule(nameof(Desc1), () => string.IsNullOrWhiteSpace(this.Desc1) || CommonHelper.GetUnicodeLength(this.Desc1) >= 12).WithMessage(string.Format("组1描述至少{0}字节", 12));
            base.AddRule(nameof(Desc1), () => string.IsNullOrWhiteSpace(this.Desc1) || CommonHelper.GetUnicodeLength(this.Desc1) <= 20).WithMessage(string.Format("组1描述不能超过{0}字节", 20));
            base.AddRule(nameof(Url1), () => string.IsNullOrWhiteSpace(this.Url1) || CommonHelper.IsAllowUrlType(this.Url1)).WithMessage("组1链接文件类型不支持");
            base.AddRule(nameof(Url1), () => string.IsNullOrWhiteSpace(this.Url1) || this.Url1.Length <= 1024).WithMessage("组1链接过长");
            base.AddRule(nameof(Url1), () => string.IsNullOrWhiteSpace(this.Url1) || CommonHelper.IsAllowDomain(this.Url1, Global.CurrentUser.Website, Global.CurrentUser.AllowWebsite, null)).WithMessage("组1链接与注册信息网址不一致");
            base.AddRule(nameof(Link1Title1), () => string.IsNullOrWhiteSpace(this.Link1Title1) || CommonHelper.GetUnicodeLength(this.Link1Title1) >= 4).WithMessage(string.Format("组1子链1文字至少{0}字节", 4));
            base.AddRule(nameof(Link1Title1), () => string.IsNullOrWhiteSpace(this.Link1Title1) || CommonHelper.GetUnicodeLength(this.Link1Title1) <= 16).WithMessage(string.Format("组1子链1文字不能超过{0}字节", 16));
            base.AddRule(nameof(Link1Title2), () => string.IsNullOrWhiteSpace(this.Link1Title2) || CommonHelper.GetUnicodeLength(this.Link1Title2) >= 4).WithMessage(string.Format("组1子链2文字至少{0}字节", 4));
            base.AddRule(nameof(Link1Title2), () => string.IsNullOrWhiteSpace(this.Link1Title2) || CommonHelper.GetUnicodeLength(this.Link1Title2) <= 16).WithMessage(string.Format("组1子链2文字不能超过{0}字节", 16));

            base.AddRule(nameof(Desc2), () => string.IsNullOrWhiteSpace(this.Desc2) || CommonHelper.GetUnicodeLength(this.Desc2) >= 12).WithMessage(string.Format("组2描述至少{0}字节", 12));
            base.AddRule(nameof(Desc2), () => string.IsNullOrWhiteSpace(this.Desc2) || CommonHelper.GetUnicodeLength(this.Desc2) <= 20).WithMessage(string.Format("组2描述不能超过{0}字节", 20));
            base.AddRule(nameof(Url2), () => string.IsNullOrWhiteSpace(this.Url2) || CommonHelper.IsAllowUrlType(this.Url2)).WithMessage("组2链接网址文件类型不支持");
            base.AddRule(nameof(Url2), () => string.IsNullOrWhiteSpace(this.Url2) || this.Url2.Length <= 1024).WithMessage("组2链接网址过长");
            base.AddRule(nameof(Url2), () => string.IsNullOrWhiteSpace(this.Url2) || CommonHelper.IsAllowDomain(this.Url2, Global.CurrentUser.Website, Global.CurrentUser.AllowWebsite, null)).WithMessage("组2链接网址与注册信息网址不一致");
            base.AddRule(nameof(Link2Title1), () => string.IsNullOrWhiteSpace(this.Link2Title1) || CommonHelper.GetUnicodeLength(this.Link2Title1) >= 4).WithMessage(string.Format("组2子链1文字至少{0}字节", 4));
            base.AddRule(nameof(Link2Title1), () => string.IsNullOrWhiteSpace(this.Link2Title1) || CommonHelper.GetUnicodeLength(this.Link2Title1) <= 16).WithMessage(string.Format("组2子链1文字不能超过{0}字节", 16));
            base.AddRule(nameof(Link2Title2), () => string.IsNullOrWhiteSpace(this.Link2Title2) || CommonHelper.GetUnicodeLength(this.Link2Title2) >= 4).WithMessage(string.Format("组2子链2文字至少{0}字节", 4));
            base.AddRule(nameof(Link2Title2), () => string.IsNullOrWhiteSpace(this.Link2Title2) || CommonHelper.GetUnicodeLength(this.Link2Title2) <= 16).WithMessage(string.Format("组2子链2文字不能超过{0}字节", 16));
        }

        /// <summary>
        /// Setters run on the copy, so values are trimmed and prefixed again and validation runs
        /// while TabIndex is still 0. Link_str1 and Link_str2 are copied into new lists, so the
        /// copy does not share them with the source.
        /// </summary>
        public object Clone()
        {
            // Link_str1 and Link_str2 are assigned directly, so the titles are copied without
            // running the title setters or their rules. IsSelected is not copied, so the copy
            // starts unselected.
            return new ProductTabLink
            {
                TabName = this.TabName,
                TabUrl = this.TabUrl,

                Desc1 = this.Desc1,
                Url1 = this.Url1,
                Iurl1 = this.Iurl1,
                Link_str1 = this.Link_str1 == null ? null : new ObservableCollection<string>(this.Link_str1),

                Desc2 = this.Desc2,
                Url2 = this.Url2,
                Iurl2 = this.Iurl2,
                Link_str2 = this.Link_str2 == null ? null : new ObservableCollection<string>(this.Link_str2),

                TabIndex = this.TabIndex,
            };
        }
        #endregion
    }
}
