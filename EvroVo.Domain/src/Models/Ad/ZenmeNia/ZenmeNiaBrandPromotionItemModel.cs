/*
 * Models a brand promotion ad item with a list of tab links, each holding sublinks, plus a list of
 * bottom buttons, and keeps their validation state up to date for binding.
 * ZenmeNiaBrandPromotionItemModel owns both collections and subscribes to bottom button changes to
 * keep ShouldShowBottomRedDot current. Its ValidateAll gathers child errors into its own error
 * container under the collection property names. PromotionTabLink treats the tabs at index 3 and 4
 * as optional: they are validated only once a field or sublink is filled, and until then their
 * errors and sublink rules are cleared. Clone on each type rebuilds the copy through its property
 * setters.
 */
using Microsoft.Practices.ObjectBuilder2;
using Newtonsoft.Json;
using Prism.Mvvm;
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
    /// <summary>
    /// Adds tab links and bottom buttons to ZenmeNiaItemModel; ValidateAll finishes by calling the
    /// base version.
    /// </summary>
    public class ZenmeNiaBrandPromotionItemModel : ZenmeNiaItemModel
    {
        private ObservableCollection<PromotionTabLink> promotionTabLinks;
        private ObservableCollection<PromotionBottomUrl> bottomUrl;

        /// <summary>
        /// 标签页切换
        /// </summary>
        [JsonProperty("Tab2Links", Order = 1)]
        public ObservableCollection<PromotionTabLink> PromotionTabLinks
        {
            get { return promotionTabLinks; }
            // The setter assigns the field directly, with no change notification and no item event
            // hooks, unlike BottomUrl below.
            set { promotionTabLinks = value; }
        }

        /// <summary>
        /// 底部小链设置
        /// </summary>
        [JsonProperty("bottomurl", Order = 2)]
        public ObservableCollection<PromotionBottomUrl> BottomUrl
        {
            get { return bottomUrl; }
            set
            {
                // Item events are hooked and the red-dot flag re-announced only when the reference
                // actually changes.
                if (SetProperty(ref bottomUrl, value))
                {
                    SubscribeToItemChanges(bottomUrl);
                    RaisePropertyChanged(nameof(ShouldShowBottomRedDot));
                }
            }
        }

        /// <summary>
        /// 是否要显示底部红点
        /// </summary>
        [JsonIgnore]
        public bool ShouldShowBottomRedDot
        {
            get
            {
                // Reads the property once so the null check and Any see the same collection. Three
                // buttons with only the second invalid give true.
                var collection = BottomUrl;
                if (collection == null)
                {
                    return false;
                }

                return collection.Any(item => item.HasErrors);
            }
        }

        /// <summary>
        /// 订阅集合中每个项的属性变化
        /// </summary>
        private void SubscribeToItemChanges(ObservableCollection<PromotionBottomUrl> collection)
        {
            // Hooks both the collection's add/remove events and the items already in it, so items
            // present at assignment and items added later both drive the red dot.
            if (collection == null)
                return;

            // 监听集合的增删操作
            collection.CollectionChanged += (s, e) =>
            {
                // 订阅新项的变化
                if (e.NewItems != null)
                {
                    foreach (PromotionBottomUrl item in e.NewItems)
                    {
                        item.PropertyChanged += OnBottomUrlItemChanged;
                    }
                }
                // 取消旧项的订阅
                if (e.OldItems != null)
                {
                    foreach (PromotionBottomUrl item in e.OldItems)
                    {
                        // Removed items are unhooked so they stop affecting the red dot after
                        // leaving the list.
                        item.PropertyChanged -= OnBottomUrlItemChanged;
                    }
                }

                // 集合本身变化时也需要通知
                RaisePropertyChanged(nameof(ShouldShowBottomRedDot));
            };

            // 订阅初始项
            foreach (var item in collection)
            {
                item.PropertyChanged += OnBottomUrlItemChanged;
            }
        }

        /// <summary>
        /// 底部小链设置的属性变化时触发
        /// </summary>
        private void OnBottomUrlItemChanged(object sender, PropertyChangedEventArgs e)
        {
            // Only HasErrors changes matter here, since that is all ShouldShowBottomRedDot reads.
            if (e.PropertyName == nameof(PromotionBottomUrl.HasErrors))
            {
                RaisePropertyChanged(nameof(ShouldShowBottomRedDot));
            }
        }

        public override object Clone()
        {
            // The initializer goes through the BottomUrl setter, so the empty list is hooked.
            // Clones added below go through Add and are hooked by the CollectionChanged handler.
            ZenmeNiaBrandPromotionItemModel zenmeNiaBrandPromotionItemModel = new ZenmeNiaBrandPromotionItemModel()
            {
                PromotionTabLinks = new ObservableCollection<PromotionTabLink>(),
                BottomUrl = new ObservableCollection<PromotionBottomUrl>()
            };

            // A null source collection still yields an empty, non-null collection in the clone.
            if (PromotionTabLinks != null)
            {
                PromotionTabLinks.ForEach(subItem =>
                {
                    zenmeNiaBrandPromotionItemModel.promotionTabLinks.Add(subItem.Clone() as PromotionTabLink);
                });
            }

            if (BottomUrl != null)
            {
                BottomUrl.ForEach(subItem =>
                {
                    zenmeNiaBrandPromotionItemModel.bottomUrl.Add(subItem.Clone() as PromotionBottomUrl);
                });
            }

            return zenmeNiaBrandPromotionItemModel;
        }

        /// <summary>
        /// Validates children and mirrors their messages onto this model under the keys
        /// PromotionTabLinks and BottomUrl, clearing a key that ends with no messages, before
        /// running base validation.
        /// </summary>
        public override void ValidateAll()
        {
            if (this.PromotionTabLinks != null)
            {
                var errorLst = new List<System.ComponentModel.DataAnnotations.ValidationResult>();
                for (int i = 0; i < this.PromotionTabLinks.Count; i++)
                {
                    var promotionTabLink = this.PromotionTabLinks[i];

                    bool needValidate = false;
                    // Positions 0 to 2 are always validated; from position 3 on, a tab is checked
                    // only if something in it is filled. For example, a fourth tab with every
                    // field and sublink blank gets its old errors cleared and adds nothing to
                    // errorLst.
                    if (i < 3)
                    {
                        needValidate = true;
                    }
                    else
                    {
                        // Old errors are cleared first so an optional tab left empty shows nothing
                        // from an earlier validation.
                        promotionTabLink.ErrorsContainer.ClearErrors(nameof(PromotionTabLink.TabName));
                        promotionTabLink.ErrorsContainer.ClearErrors(nameof(PromotionTabLink.TabUrl));
                        promotionTabLink.ErrorsContainer.ClearErrors(nameof(PromotionTabLink.Picture));

                        //首先判断4,5标签是否填写了，如果至少填写了一个则需要验证
                        needValidate = !string.IsNullOrWhiteSpace(promotionTabLink.TabName) || !string.IsNullOrWhiteSpace(promotionTabLink.TabUrl) || !string.IsNullOrWhiteSpace(promotionTabLink.Picture);

                        // When the tab's own fields are blank the sublinks decide. Errors are
                        // cleared on each sublink visited, and the loop stops at the first one
                        // with a title, url or description.
                        if(!needValidate && promotionTabLink.SubLinkItems != null)
                        {
                            //判断子链
                            foreach (var item in promotionTabLink.SubLinkItems)
                            {
                                item.ErrorsContainer.ClearErrors(nameof(PromotionSublinkItem.Title));
                                item.ErrorsContainer.ClearErrors(nameof(PromotionSublinkItem.Url));
                                item.ErrorsContainer.ClearErrors(nameof(PromotionSublinkItem.Desc));
                                if (!string.IsNullOrWhiteSpace(item.Title) || !string.IsNullOrWhiteSpace(item.Url) || !string.IsNullOrWhiteSpace(item.Desc))
                                {
                                    needValidate = true;
                                    break;
                                }
                            }
                        }
                    }

                    if (needValidate)//至少填了一个才验证
                    {
                        promotionTabLink.ValidateAll();

                        if (promotionTabLink.HasErrors)
                        {
                            // Each message of the tab is wrapped in a ValidationResult so the list
                            // can be stored in the ErrorsContainer.
                            errorLst.AddRange(promotionTabLink.Errors.Select(item => new System.ComponentModel.DataAnnotations.ValidationResult(item)));
                        }

                        if (promotionTabLink.SubLinkItems != null)
                        {
                            promotionTabLink.SubLinkItems.ForEach(sub =>
                            {
                                sub.ValidateAll();
                                if (sub.HasErrors)
                                {
                                    // A failing sublink also marks its parent tab as having
                                    // errors, even when the tab's own fields pass.
                                    promotionTabLink.HasErrors = true;
                                    errorLst.AddRange(sub.Errors.Select(item => new System.ComponentModel.DataAnnotations.ValidationResult(item)));
                                }
                            });
                        }
                    }
                }

                if (errorLst.Count == 0)
                {
                    base.ErrorsContainer.ClearErrors(nameof(PromotionTabLinks));
                }
                else
                {
                    base.ErrorsContainer.SetErrors(nameof(PromotionTabLinks), errorLst);
                }
            }

            if (this.BottomUrl != null)
            {
                var errorLst = new List<System.ComponentModel.DataAnnotations.ValidationResult>();
                // Bottom buttons have no optional positions: each one is validated and its
                // messages collected.
                this.BottomUrl.ForEach(item =>
                {
                    item.ValidateAll();
                    if (item.HasErrors)
                    {
                        errorLst.AddRange(item.Errors.Select(error => new System.ComponentModel.DataAnnotations.ValidationResult(error)));
                    }
                });

                if (errorLst.Count == 0)
                {
                    base.ErrorsContainer.ClearErrors(nameof(BottomUrl));
                }
                else
                {
                    base.ErrorsContainer.SetErrors(nameof(BottomUrl), errorLst);
                }
            }

            // Base validation runs last, after the collection keys have been set or cleared.
            base.ValidateAll();
        }
    }

    /// <summary>
    /// 品牌推广标签项
    /// </summary>
    public class PromotionTabLink : ValidatableBindableBase, System.ICloneable
    {
        /// <summary>
        /// 标签名
        /// </summary>
        private string tabName;
        /// <summary>
        /// 标签链接
        /// </summary>
        private string tabUrl;
        /// <summary>
        /// 标签图片
        /// </summary>
        private string picture;
        private ObservableCollection<PromotionSublinkItem> subLinkItems;
        private bool isSelected;
        private int tabIndex;
        /// <summary>
        /// Holds the sublinks whose rules ClearContainerErrors removed. Being a set, an item
        /// cleared repeatedly is stored once and gets its rules back once.
        /// </summary>
        private readonly HashSet<PromotionSublinkItem> clearedRuleItems = new HashSet<PromotionSublinkItem>();

        public PromotionTabLink()
        {
            AddRules();
        }

        /// <summary>
        /// 标签序号
        /// </summary>
        [JsonIgnore]
        public int TabIndex
        {
            get { return tabIndex; }
            set { SetProperty(ref tabIndex, value); }
        }

        /// <summary>
        /// 是否需要验证
        /// </summary>
        [JsonIgnore]
        public bool ShouldValidate
        {
            get
            {
                // Only the tabs at index 3 and 4 are optional; every other index always validates.
                // An optional tab with a null sublink list returns false even if its own fields
                // are filled.
                if (TabIndex != 3 && TabIndex != 4)
                {
                    return true;
                }

                if (subLinkItems == null)
                {
                    return false;
                }

                // Reading this getter has a side effect: on a filled optional tab it restores
                // removed sublink rules. The setters below read it on every assignment.
                bool hasSetProperty = !string.IsNullOrWhiteSpace(this.TabName) || !string.IsNullOrWhiteSpace(this.TabUrl) || HasSetPicture;
                // Any filled field on any sublink counts. A blank tab whose second sublink has
                // only a description still validates.
                hasSetProperty |= SubLinkItems.Any(item => (!string.IsNullOrWhiteSpace(item.Title) || !string.IsNullOrWhiteSpace(item.Desc) || !string.IsNullOrWhiteSpace(item.Url)));

                //填写了任何一个再验证子链
                if (hasSetProperty)
                {
                    // Once the optional tab is filled, rules are put back on the sublinks whose
                    // rules ClearContainerErrors removed with ClearRule.
                    foreach (var item in SubLinkItems)
                    {
                        if (clearedRuleItems.Remove(item))
                        {
                            item.AddRules();
                        }
                    }
                }

                return hasSetProperty;
            }
        }

        /// <summary>
        /// Resets an optional tab to a clean state. It clears the tab's field errors, clears each
        /// sublink's errors and rules and records the sublink in clearedRuleItems, then forces
        /// HasErrors false and notifies.
        /// </summary>
        private void ClearContainerErrors()
        {
            this.ErrorsContainer.ClearErrors(nameof(TabName));
            this.ErrorsContainer.ClearErrors(nameof(TabUrl));
            this.ErrorsContainer.ClearErrors(nameof(Picture));
            if (this.subLinkItems != null)
            {
                foreach (var item in this.subLinkItems)
                {
                    item.ErrorsContainer.ClearErrors(nameof(PromotionSublinkItem.Title));
                    item.ErrorsContainer.ClearErrors(nameof(PromotionSublinkItem.Url));
                    item.ErrorsContainer.ClearErrors(nameof(PromotionSublinkItem.Desc));
                    item.ClearRule();
                    clearedRuleItems.Add(item);
                    item.HasErrors = false;
                }
            }
            this.HasErrors = false;
            RaisePropertyChanged(nameof(HasErrors));
        }

        /// <summary>
        /// 是否已经被选中
        /// </summary>
        [JsonIgnore]
        public bool IsSelected
        {
            get { return isSelected; }
            set { SetProperty(ref isSelected, value); }
        }

        [JsonProperty("tab", Order = 1)]
        [Required(ErrorMessage = "标签名称不能为空")]
        public string TabName
        {
            get { return tabName; }
            set
            {
                // The value is trimmed and stored before ShouldValidate is read, so the decision
                // sees the new name.
                value = value.TrimSpace();
                SetProperty<string>(ref tabName, value);

                if (ShouldValidate)
                {
                    this.ValidateProperty(value);
                }
                else
                {
                    // An empty optional tab clears errors on the whole tab and all its sublinks,
                    // not only on this property.
                    ClearContainerErrors();
                }
            }
        }

        [JsonProperty("url", Order = 2)]
        [Required(ErrorMessage = "标签链接不能为空")]
        public string TabUrl
        {
            get { return tabUrl; }
            set
            {
                value = value.TrimSpace().AddHttpPrefix();
                SetProperty<string>(ref tabUrl, value);

                if (ShouldValidate)
                {
                    this.ValidateProperty(value);
                }
                else
                {
                    ClearContainerErrors();
                }
            }
        }

        [JsonProperty("iurl", Order = 3)]
        [Required(ErrorMessage = "图片不能为空")]
        public string Picture
        {
            get
            {
                return picture;
            }

            set
            {
                // Picture is stored without trimming. HasSetPicture is raised because it derives
                // from Picture and feeds ShouldValidate.
                SetProperty(ref picture, value);
                RaisePropertyChanged(nameof(HasSetPicture));

                if (ShouldValidate)
                {
                    this.ValidateProperty(value);
                }
                else
                {
                    ClearContainerErrors();
                }
            }
        }

        [JsonIgnore]
        public bool HasSetPicture
        {
            // Unlike the name and link checks this uses IsNullOrEmpty, so a whitespace-only
            // picture counts as set.
            get { return !string.IsNullOrEmpty(this.Picture); }
        }

        [JsonProperty("sublinks", Order = 4)]
        public ObservableCollection<PromotionSublinkItem> SubLinkItems
        {
            get { return subLinkItems; }
            set
            {
                // Item events are registered only when the reference changes.
                if (SetProperty(ref subLinkItems, value))
                {
                    RegisterSubLinkItemsEvents();
                }
            }
        }

        /// <summary>
        /// 注册全部Item项的HasErrors通知
        /// </summary>
        private void RegisterSubLinkItemsEvents()
        {
            if (SubLinkItems == null)
                return;

            // 监听集合变化
            SubLinkItems.CollectionChanged += (s, e) =>
            {
                // 处理新增项
                if (e.NewItems != null)
                {
                    foreach (PromotionSublinkItem item in e.NewItems)
                    {
                        item.PropertyChanged += SubLinkItem_PropertyChanged;
                    }
                }

                // 处理移除项（防止泄漏）
                if (e.OldItems != null)
                {
                    foreach (PromotionSublinkItem item in e.OldItems)
                    {
                        item.PropertyChanged -= SubLinkItem_PropertyChanged;
                    }
                }
            };

            // 订阅现有项
            foreach (PromotionSublinkItem item in SubLinkItems)
            {
                // Existing items are hooked here; later ones through the CollectionChanged handler
                // above.
                item.PropertyChanged += SubLinkItem_PropertyChanged;
            }
        }

        // 处理子项属性变化
        private void SubLinkItem_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            var item = sender as PromotionSublinkItem;
            if (item == null)
            {
                return;
            }

            // Only edits to content fields trigger work; other property notifications from a
            // sublink are ignored.
            if (e.PropertyName == nameof(PromotionSublinkItem.Title) || e.PropertyName == nameof(PromotionSublinkItem.Desc) || e.PropertyName == nameof(PromotionSublinkItem.Url))
            {
                // An optional tab still empty after this edit drops all its errors and sublink
                // rules instead of validating.
                if (!ShouldValidate)
                {
                    ClearContainerErrors();
                    return;
                }

                item.ValidateAll();
                // The tab's HasErrors is taken from the edited sublink alone; ValidateAll on the
                // parent model recomputes it across all sublinks.
                base.HasErrors = item.HasErrors;
            }
        }

        /// <summary>
        /// 是否已添加验证规则，避免重复添加
        /// </summary>
        [JsonIgnore]
        protected bool IsAddRule { get; set; }

        public void AddRules()
        {
            if (IsAddRule)
            {
                return;
            }

            IsAddRule = true;

            // The length rules pass on blank names so only the Required attribute reports
            // emptiness. GetUnicodeLength must be from 6 to 10, so a length of 11 fails the second
            // rule.
            AddRule(nameof(TabName), () => string.IsNullOrWhiteSpace(TabName) || CommonHelper.GetUnicodeLength(TabName) >= 6)
                .WithMessage($"标签文字至少{6}字节");

            AddRule(nameof(TabName), () => string.IsNullOrWhiteSpace(TabName) || CommonHelper.GetUnicodeLength(TabName) <= 10)
            .WithMessage($"标签文字不能超过{10}字节");

            AddRule("TabUrl", () => string.IsNullOrWhiteSpace(TabUrl) || CommonHelper.IsAllowUrlType(TabUrl))
            .WithMessage($"标签链接文件类型不支持");

            AddRule(nameof(TabUrl), () => string.IsNullOrWhiteSpace(TabUrl) || TabUrl.Length <= 1024)
                .WithMessage($"标签链接过长");

            // The domain is checked against the current user's Website and AllowWebsite; sublink
            // urls also accept MobileAllowWebsite.
            AddRule("TabUrl", () => string.IsNullOrWhiteSpace(TabUrl) || TabUrl.IsAllowDomain(Global.CurrentUser.Website, Global.CurrentUser.AllowWebsite))
            .WithMessage($"标签链接与注册信息网址不一致");
        }

        public object Clone()
        {
            // TabIndex is set first so the later setters compute ShouldValidate with the copied
            // index. For index 3 or 4 the sublink list is still null while name, url and picture
            // are assigned, so those setters clear errors rather than validate.
            var promotionBasicItem = new PromotionTabLink()
            {
                TabIndex = this.TabIndex,
                TabName = this.TabName,
                TabUrl = this.TabUrl,
                Picture = this.picture,
                SubLinkItems = new ObservableCollection<PromotionSublinkItem>()
            };

            if (this.SubLinkItems != null)
            {
                this.SubLinkItems.ForEach(subItem =>
                {
                    promotionBasicItem.subLinkItems.Add(subItem.Clone() as PromotionSublinkItem);
                });
            }

            return promotionBasicItem;
        }
    }

    /// <summary>
    /// A sublink with title, url and description. Its setters always validate, and the parent tab
    /// decides whether those errors count.
    /// </summary>
    public class PromotionSublinkItem : ValidatableBindableBase, System.ICloneable
    {
        private string title;
        private string url;
        private string desc;

        [JsonProperty("title", Order = 1)]
        public string Title
        {
            get { return title; }
            set
            {
                value = value.TrimSpace();
                SetProperty<string>(ref title, value);
                this.ValidateProperty(value);
            }
        }

        [JsonProperty("url", Order = 2)]
        public string Url
        {
            get { return url; }
            set
            {
                value = value.TrimSpace().AddHttpPrefix();

                SetProperty<string>(ref url, value);
                this.ValidateProperty(value);
            }
        }

        [JsonProperty("desc", Order = 3)]
        public string Desc
        {
            get { return desc; }
            set
            {
                value = value.TrimSpace();

                SetProperty<string>(ref desc, value);
                this.ValidateProperty(value);
            }
        }

        /// <summary>
        /// 是否已添加验证规则，避免重复添加
        /// </summary>
        [JsonIgnore]
        protected bool IsAddRule { get; set; }

        public PromotionSublinkItem()
        {
            AddRules();
        }

        /// <summary>
        /// Registers rules with no IsAddRule check. PromotionTabLink calls it again only for items
        /// it previously passed to ClearRule.
        /// </summary>
        public void AddRules()
        {
            // The title must be present and have a GetUnicodeLength from 8 to 12. The description
            // must be 12 to 16. The url must be present, of an allowed type, at most 1024
            // characters and on an allowed domain.
            AddRule(nameof(Title), () => !string.IsNullOrWhiteSpace(Title))
            .WithMessage("子链标题不能为空");

            AddRule(nameof(Title), () => string.IsNullOrWhiteSpace(Title) || CommonHelper.GetUnicodeLength(Title) >= 8)
                .WithMessage($"子链文字至少{8}字节");

            AddRule(nameof(Title), () => string.IsNullOrWhiteSpace(Title) || CommonHelper.GetUnicodeLength(Title) <= 12)
            .WithMessage($"子链文字不能超过{12}字节");


            AddRule(nameof(Desc), () => !string.IsNullOrWhiteSpace(Desc))
            .WithMessage($"子链描述不能为空");

            AddRule(nameof(Desc), () => CommonHelper.GetUnicodeLength(Desc) >= 12)
            .WithMessage($"子链描述至少12字节");

            AddRule(nameof(Desc), () => string.IsNullOrWhiteSpace(Desc) || CommonHelper.GetUnicodeLength(Desc) <= 16)
            .WithMessage($"子链描述不能超过16字节");


            AddRule(nameof(Url), () => !string.IsNullOrWhiteSpace(Url))
            .WithMessage("子链网址不能为空");

            AddRule(nameof(Url), () => string.IsNullOrWhiteSpace(Url) || CommonHelper.IsAllowUrlType(Url))
            .WithMessage($"子链接网址文件类型不支持");

            AddRule(nameof(Url), () => string.IsNullOrWhiteSpace(Url) || Url.Length <= 1024)
                .WithMessage($"子链接网址过长");

            // Sublink urls accept the user's MobileAllowWebsite in addition to the two lists used
            // by tabs and buttons.
            AddRule(nameof(Url), () => string.IsNullOrWhiteSpace(Url) || Url.IsAllowDomain(Global.CurrentUser.Website, Global.CurrentUser.AllowWebsite, Global.CurrentUser.MobileAllowWebsite))
            .WithMessage($"子链接网址与注册信息网址不一致");
        }

        public object Clone()
        {
            // Url is assigned before Title and Desc; each setter normalizes and validates on the
            // copy.
            return new PromotionSublinkItem()
            {
                Url = this.Url,
                Title = this.Title,
                Desc = this.Desc,
            };
        }
    }

    /// <summary>
    /// 产品推广底部链接
    /// </summary>
    public class PromotionBottomUrl : ValidatableBindableBase, System.ICloneable
    {
        /// <summary>
        /// button文字
        /// </summary>
        private string bottomName;
        /// <summary>
        /// button链接
        /// </summary>
        private string bottomUrl;
        private bool isSelected;

        /// <summary>
        /// 是否选中
        /// </summary>
        [JsonIgnore]
        public bool IsSelected
        {
            get { return isSelected; }
            set { SetProperty(ref isSelected, value); }
        }

        /// <summary>
        /// Rules are registered in the constructor, so a button created by Clone or by Json.NET
        /// deserialization validates its link from the first assignment.
        /// </summary>
        public PromotionBottomUrl()
        {
            AddRules();
        }

        /// <summary>
        /// 是否已添加验证规则，避免重复添加
        /// </summary>
        [JsonIgnore]
        protected bool IsAddRule { get; set; }

        [Newtonsoft.Json.JsonProperty("name", Order = 1)]
        [RequiredAttribute(ErrorMessage = "button文字不能为空")]
        [MaxByteLength(12, ErrorMessage = "button文字不能超过12字节")]
        [MinByteLength(6, ErrorMessage = "button文字至少6字节")]
        public string BottomName
        {
            get { return bottomName; }
            set
            {
                value = CommonHelper.TrimSpace(value);
                SetProperty<string>(ref bottomName, value);
                this.ValidateProperty(value);
            }
        }

        [Newtonsoft.Json.JsonProperty("url", Order = 2)]
        [Required(ErrorMessage = "button链接不能为空")]
        public string BottomUrl
        {
            get { return bottomUrl; }
            set
            {
                // The link is normalized before storing, so clones and serialization see the
                // trimmed, prefixed value.
                value = value.TrimSpace().AddHttpPrefix();
                SetProperty<string>(ref bottomUrl, value);
                this.ValidateProperty(value);
            }
        }

        public void AddRules()
        {
            if (IsAddRule)
            {
                return;
            }

            IsAddRule = true;

            // Each rule passes on a blank link and leaves emptiness to the Required attribute.
            AddRule("BottomUrl", () => string.IsNullOrWhiteSpace(BottomUrl) || CommonHelper.IsAllowUrlType(BottomUrl))
            .WithMessage($"button链接文件类型不支持");

            AddRule(nameof(BottomUrl), () => string.IsNullOrWhiteSpace(BottomUrl) || BottomUrl.Length <= 1024)
                .WithMessage($"button链接过长");

            AddRule("BottomUrl", () => string.IsNullOrWhiteSpace(BottomUrl) || BottomUrl.IsAllowDomain(Global.CurrentUser.Website, Global.CurrentUser.AllowWebsite))
            .WithMessage($"button链接与注册信息网址不一致");
        }

        public object Clone()
        {
            // IsSelected is not copied, so the clone starts unselected.
            return new PromotionBottomUrl()
            {
                BottomName = this.BottomName,
                BottomUrl = this.BottomUrl
            };
        }
    }
}
