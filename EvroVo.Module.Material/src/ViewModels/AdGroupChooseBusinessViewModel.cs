/*
 * Backs a dialog where the user picks an industry tag path from a tree, either by stepping through
 * three linked lists or by searching full label paths. The constructor parses any preset selection
 * from JSON, then starts an async load of the tree. Once the tree arrives, a search map is built
 * from every leaf path and the preset is replayed through the level setters. Each level setter
 * fills the next list via LoadSubCategories, which records the choice in industryPath through
 * SavePath. Confirm validates that path, and the caller reads it back as JSON through
 * GetIndustrySelectResult.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using EvroVo.Module.Material.Helpers;
using EvroVo.Controls;
using EvroVo.Domain.Models.Dto;
using static EvroVo.Domain.Models.Global;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Prism.Commands;
using Prism.Events;
using Prism.Regions;
using System.Windows;
using EvroVo.Common.Commands;
using EvroVo.Common.Utils;

namespace EvroVo.Module.Material.ViewModels
{
    public class AdGroupChooseBusinessViewModel:BaseViewModel
    {
        /// <summary>
        /// Holds the last node passed to LoadSubCategories at any level; CheckConfirm uses it to
        /// tell whether the user ended on an "其他" entry that needs free text.
        /// </summary>
        private AdGroupIndustryTags currentIndustryTags;//当前选择的行业标签
        
        /// <summary>
        /// Set once the tree loads. SetSelectedItemsByIds and SavePath compare its Value with the
        /// first path entry to recognise the root.
        /// </summary>
        private AdGroupIndustryTags rootIndustryTags;//根行业标签节点，加缓存查询[仅查询根节点]
        
        /// <summary>
        /// Stays at its default until OnConfirm or OnCancle sets it, just before closing the window
        /// passed as the command parameter.
        /// </summary>
        public MessageBoxResult Result { get; private set; }
        #region 全局行业搜索属性

        /// <summary>
        /// Holds every searchable label path, one per leaf, taken from the searchMapData keys;
        /// CheckConfirm also matches a finished path against this set.
        /// </summary>
        private ObservableCollection<string> _allItems;
        public ObservableCollection<string> AllItems
        {
            get => _allItems;  
            set => SetProperty(ref _allItems, value);
        }

        private ObservableCollection<string> _filteredItems;
        public ObservableCollection<string> FilteredItems
        {
            get => _filteredItems;
            set=>SetProperty(ref _filteredItems, value);
        }

        private string _searchText;
        public string SearchText
        {
            get => _searchText;
            // Each change re-filters AllItems at once, so the drop-down follows the typing.
            set
            {
                SetProperty(ref _searchText, value);
                UpdateFilteredItems(); // 更新过滤结果
            }
        }


        private string _SearchSelectedItem;
        public string SearchSelectedItem
        {
            get => _SearchSelectedItem;
            // Picking a search hit closes the drop-down, then replays that leaf's stored path into
            // the three level lists.
            set
            {
                SetProperty(ref _SearchSelectedItem, value);
                IsDropDownVisible = false; // 选中后关闭下拉
                OnSelectedItemChanged(value);
            }
        }


        /// <summary>
        /// UpdateFilteredItems opens the drop-down only when there are matches, and choosing an
        /// item closes it.
        /// </summary>
        private bool _isDropDownVisible;
        public bool IsDropDownVisible
        {
            get => _isDropDownVisible;
            set=>SetProperty(ref _isDropDownVisible, value);
        }
        // 存储预先映射后的数据
        private Dictionary<string, List<KeyValuePair<int, string>>> searchMapData = new Dictionary<string, List<KeyValuePair<int, string>>>();

        #endregion
        
        #region 层级节点属性
        /// <summary>
        /// Replaced wholesale with the root's children when the tree loads, while Level2Items and
        /// Level3Items are created once and then cleared and refilled in place.
        /// </summary>
        private ObservableCollection<AdGroupIndustryTags>  _level1Items;
        public ObservableCollection<AdGroupIndustryTags>  Level1Items
        {
            get => _level1Items;
            set=>SetProperty(ref _level1Items, value); 
        }
        
        private ObservableCollection<AdGroupIndustryTags> _level2Items;
        public ObservableCollection<AdGroupIndustryTags> Level2Items
        {
            get => _level2Items;
            set=>SetProperty(ref _level2Items, value); 
        }

        private ObservableCollection<AdGroupIndustryTags> _level3Items;
        public ObservableCollection<AdGroupIndustryTags> Level3Items
        {
            get => _level3Items;
            set=>SetProperty(ref _level3Items, value);
        }

        private AdGroupIndustryTags _selectedLevel1Item; // 第一级选中值
        public AdGroupIndustryTags SelectedLevel1Item
        {
            get => _selectedLevel1Item;
            // SetProperty runs before LoadSubCategories, so the new value is already visible when
            // SavePath runs; a null value leaves the lower lists untouched because
            // LoadSubCategories returns on null.
            set
            {
                SetProperty(ref _selectedLevel1Item, value);
                LoadSubCategories(value,2);
            }
        }

        private AdGroupIndustryTags _selectedLevel2Item; // 第二级选中值
        public AdGroupIndustryTags SelectedLevel2Item
        {
            get => _selectedLevel2Item;
            // Recording a level-2 choice rebuilds industryPath from SelectedLevel1Item, so level 1
            // must already be chosen.
            set
            {
                SetProperty(ref _selectedLevel2Item, value);
                LoadSubCategories(value,3);
            }
        }

        private AdGroupIndustryTags _selectedLevel3Item; // 第三级选中值
        public AdGroupIndustryTags SelectedLevel3Item
        {
            get => _selectedLevel3Item;
            // There is no fourth list to fill; the call only records the leaf in industryPath
            // through SavePath.
            set
            {
                SetProperty(ref _selectedLevel3Item, value);
                LoadSubCategories(value,4);
            }
        }
        
        private string _PathError;
        public string PathError
        {
            get => _PathError;
            set =>SetProperty(ref _PathError, value);
        }
        #endregion
        #region 多级列表-关于列表返回结果的属性
        /*
         * jsonIndustryTags.path
         * jsonIndustryTags.industryTagsTitle 
         */
        
        //业务点打标页输出结果集
        private List<KeyValuePair<int,string>> industryPath=new List<KeyValuePair<int, string>>();
        #endregion
        
        /// <summary>
        /// Both commands expect the dialog Window as their parameter and close it.
        /// </summary>
        public DelegateCommand<object> ConfirmCmd { get; set; }

        public DelegateCommand<object> CancelCmd { get; set; }
         
        //默认带入的选项
        public AdGroupChooseBusinessViewModel(string jsonIndustryTags)
        {
            ConfirmCmd = new DelegateCommand<object>(OnConfirm);
            CancelCmd = new DelegateCommand<object>(OnCancle);
            
            //初始化搜索结果的list
            FilteredItems=new ObservableCollection<string>();
            
            // Level2Items and Level3Items must exist before the tree loads, because
            // LoadSubCategories clears and refills them rather than replacing them. The preset
            // path is parsed synchronously, but it is only applied once the async load has the
            // tree.
            Level2Items=new ObservableCollection<AdGroupIndustryTags>();
            
            Level3Items=new ObservableCollection<AdGroupIndustryTags>();
            
            //初步解析投放标签[获取可选中的数组ID信息]
            var pathLists=ParseJsonIndustryTags(jsonIndustryTags);
            
            //init-业务标签初始化 
            AsyncCommand.Create((token, para) => RequestIndustryTagsData(token, para,pathLists))
                .Execute(false);
        }
        
        //业务点打标页面解析拼接
        private List<KeyValuePair<int,string>> ParseJsonIndustryTags(string jsonIndustryTags)
        {
            // Pairs each '>'-separated title segment with the id at the same index of
            // industryTags.path, while a segment starting with "其他-" gets key -1 instead. For path
            // [10,20] and title "Root>A>其他-xyz" the result is (10,Root), (20,A), (-1,其他-xyz).
            // Unprefixed segments beyond the id count are dropped.
            List<KeyValuePair<int,string>> pathLists = new List<KeyValuePair<int,string>>();

            if (string.IsNullOrWhiteSpace(jsonIndustryTags))
            {
                return pathLists;
            }

            // Malformed JSON makes JObject.Parse throw, and that exception propagates out of the
            // constructor.
            JObject root = JObject.Parse(jsonIndustryTags);
            
            List<int> pathIds = root["industryTags"]?["path"]?.ToObject<List<int>>() 
                                ?? new List<int>();
            
            string[] pathTitle = (root["industryTagsTitle"]?.ToString() ?? string.Empty).Split('>');
            
            for (int i = 0; i < pathTitle.Length; i++)
            {
                string itemTitle=pathTitle[i];

                // An "其他-" segment keeps its free text in the title; SetSelectedItemsByIds later
                // splits it on '-' to restore OtherInput.
                if (itemTitle.StartsWith("其他-"))
                {
                    pathLists.Add(new KeyValuePair<int, string>(-1,itemTitle));
                }
                else if (i < pathIds.Count)
                {
                    pathLists.Add(new KeyValuePair<int, string>(pathIds[i], itemTitle));
                }
            }

            return pathLists;
        }
        /// <summary>
        /// 请求行业标签树形结构
        /// </summary>
        /// <param name="cancelToken"></param>
        /// <param name="param"></param>
        /// <returns></returns>
        private async Task RequestIndustryTagsData(CancellationToken cancelToken, object param,List<KeyValuePair<int,string>> pathLists)
        {
            // Cancellation is checked only once, before the request is made.
            try
            {
                //开始查询
                if (cancelToken.IsCancellationRequested)
                {
                    return;
                }

                var response = await GroupIndustryTagsCache.Instance.GetIndustryTagsByUser(CurrentUser.UserId, false);
                
                // A non-zero Errno shows the error and returns before any list is filled.
                if (response != null && response.Errno != 0)
                {
                    DialogMessageBox.Show("获取投放业务点失败: " + response.GetErrorMsg(), "提示信息", MessageBoxButton.OK, 300d);
                    return;
                }
                // This is the only place rootIndustryTags is set, and everything below needs the
                // tree.
                rootIndustryTags = response.Data;
                Level1Items=new ObservableCollection<AdGroupIndustryTags>(response.Data.Children);
                //时光机保留的默认数据所属行业标签,无-重新选
                if (industryPath.Count > 0 && industryPath[0].Key != response.Data.Value
                    || industryPath.Count == 0
                   )
                {
                    // industryPath must begin with the root entry before SetSelectedItemsByIds
                    // runs. SavePath only cuts back to the first entry when that entry matches the
                    // root's Value, so without the root entry the selections would pile up.
                    industryPath.Insert(0,new KeyValuePair<int, string>(response.Data.Value, response.Data.Label));
                }
                // TraverseNode skips "其他" nodes, so the search map holds only real leaves.
                searchMapData = GenerateLeafNodeDictionary(response.Data);
                AllItems = new ObservableCollection<string>(searchMapData.Keys);
                // Replaying the preset goes through the level setters, which rebuild industryPath
                // from the root entry.
                SetSelectedItemsByIds(pathLists); // 设置回显选中值
            }
            catch (Exception e)
            {
                CommonHelper.Logger.Error("获取投放业务点失败");
                CommonHelper.Logger.LogException(e);
            }
        }
        //搜索事件
        private void OnSelectedItemChanged(string selectedItem)
        {
            // Assigns the stored leaf path to industryPath, then replays it without its root
            // entry. SetSelectedItemsByIds gets a copy, and SavePath swaps industryPath for a new
            // list, so the stored map entry is not modified.
            if(!string.IsNullOrEmpty(selectedItem))
                if (searchMapData.Count>0)
                {
                    if (searchMapData.TryGetValue(selectedItem, out List<KeyValuePair<int,string>> pathLists))
                    {
                        industryPath = pathLists;
                        SetSelectedItemsByIds(pathLists.Skip(1).ToList());
                    }
                    else
                    {
                        // An unknown key is only written to the console, and the current selection
                        // stays as it was.
                        Console.WriteLine($"键 {selectedItem} 不存在。");
                    }
                }
        }
        
        //通过叶子节点展开行业标签的全量组合[生成叶子ID和节点ID组合]
        private  Dictionary<string, List<KeyValuePair<int, string>>> GenerateLeafNodeDictionary(AdGroupIndustryTags industryTags)
        {
            // Keys are the labels from root to leaf joined with '>', and values are the matching
            // (Value, Label) pairs. For example, Root→A→B gives key "Root>A>B" with three pairs.
            // Leaves with identical label paths overwrite each other.
            var result = new Dictionary<string, List<KeyValuePair<int, string>>>();
            TraverseNode(industryTags, new List<KeyValuePair<int, string>>(), result);
            return result;
        }
        //树遍历组合
        private  void TraverseNode(
            AdGroupIndustryTags node,
            List<KeyValuePair<int, string>> currentPath,
            Dictionary<string, List<KeyValuePair<int, string>>> result)
        {
            // Returning before the Add keeps currentPath balanced, since the matching RemoveAt at
            // the end is skipped as well.
            if(node.IsOtherOption)return;
            // 将当前节点添加到路径中
            currentPath.Add(new KeyValuePair<int, string>(node.Value,node.Label));

            // 如果当前节点没有子节点，将其作为叶子节点存储到字典中
            if (node.Children == null || node.Children.Count == 0)
            {
                var leafNodeName = string.Join(">", currentPath.Select(p => p.Value));
                // A copy is stored because currentPath is shared and shrinks as the recursion
                // unwinds.
                result[leafNodeName] = new List<KeyValuePair<int, string>>(currentPath);
            }
            else
            {
                // 递归遍历子节点
                foreach (var child in node.Children)
                {
                    TraverseNode(child, currentPath, result);
                }
            }

            // 回溯（退出当前节点）
            currentPath.RemoveAt(currentPath.Count - 1);
        }
        
        /// <summary>
        /// Expects a root-relative path of up to three (id, title) pairs, optionally led by the
        /// root entry, which is dropped. The list passed in is modified.
        /// </summary>
        private void SetSelectedItemsByIds(List<KeyValuePair<int, string>> pathLists)
        {
            if (pathLists.Count > 0)
            {
                if (pathLists[0].Key == rootIndustryTags.Value)
                {
                    pathLists.RemoveAt(0);
                }
            }

            if (pathLists == null || pathLists.Count==0)
            {
                return;
            }
            
            // Assigning through the setter fills Level2Items and records the choice; an id not
            // among the root's children leaves level 1 empty and stops the replay.
            SelectedLevel1Item = Level1Items.FirstOrDefault(item => item.Value == pathLists[0].Key);
            if (SelectedLevel1Item == null || pathLists.Count<2)
            {
                return;
            }
            LoadSubCategories(SelectedLevel1Item,2);
            
            // Matching by key means a -1 entry selects the synthetic "其他" node that
            // LoadSubCategories appended.
            SelectedLevel2Item = Level2Items.FirstOrDefault(item => item.Value == pathLists[1].Key);
            //其他的选项需要单独处理
            if (SelectedLevel2Item != null && SelectedLevel2Item.IsOtherOption)
            {
                // The text after the first '-' becomes OtherInput, so "其他-xyz" yields "xyz" and
                // any further '-' segments are dropped.
                string title=pathLists[1].Value;
            
                if (title.Contains("-"))
                {
                    var splits=title.Split('-');
                    if (splits.Count() >1)
                    {
                        SelectedLevel2Item.OtherInput = splits[1];
                    }
                }
            }
            if (SelectedLevel2Item == null||pathLists.Count<3)
            {
                return;
            }

            LoadSubCategories(SelectedLevel2Item,3);
            
            // Level 3 is restored the same way as level 2, including the "其他" free text.
            SelectedLevel3Item = Level3Items.FirstOrDefault(item => item.Value == pathLists[2].Key);
            //其他的选项需要单独处理
            if (SelectedLevel3Item !=null && SelectedLevel3Item.IsOtherOption)
            {
                string title=pathLists[2].Value;
            
                if (title.Contains("-"))
                {
                    var splits=title.Split('-');
                    if (splits.Count()>1)
                    {
                        SelectedLevel3Item.OtherInput = splits[1];
                    }
                }
            }
        }
        
        //查找下级node[通过选中id]
        private void LoadSubCategories(AdGroupIndustryTags item, int level)
        {
            // Fills the list for the given level from the item's children and appends a synthetic
            // "其他" entry (Value -1) when none exists; it then records the choice via SavePath.
            if (item == null)
                return;

            // Tracks the most recent choice at any depth, which is what CheckConfirm inspects.
            currentIndustryTags = item;
            List<AdGroupIndustryTags> subCategories;
            if(item.Children != null)
            {
                // subCategories aliases item.Children, so the Clear and AddRange below write the
                // synthetic entry back into the node itself. Later loads of the same node find it
                // and do not add a second one.
                subCategories = item.Children;
            }
            else
            {
                // A leaf gets an empty list, so its next level is cleared without an "其他" entry.
                subCategories=new List<AdGroupIndustryTags>();
            }
            
            // 根据层级更新对应的数据源
            switch (level)
            {
                case 2:
                    // Clearing in place keeps the bound collection instance, and Level3Items is
                    // cleared too because a new level-1 choice invalidates level 3.
                    Level2Items.Clear();
                    if (subCategories.Count > 0)
                    {
                        foreach (var subCategory in subCategories)
                        {
                            Level2Items.Add(subCategory );
                        }

                        if (!Level2Items.Any(i => i.IsOtherOption))
                        {
                            Level2Items.Add(new AdGroupIndustryTags()
                                {Value = -1, Label = "其他", IsOtherOption = true, HasChildren = false});    
                        }
                        
                        subCategories.Clear();
                        subCategories.AddRange(Level2Items.ToList());
                    }
                    
                    Level3Items.Clear();
                    break;
                case 3:
                    Level3Items.Clear();  
                    if (subCategories.Count > 0)
                    {
                        foreach (var subCategory in subCategories)
                        {
                            Level3Items.Add(subCategory);
                        }

                        if (!Level3Items.Any(i => i.IsOtherOption))
                        {
                            Level3Items.Add(new AdGroupIndustryTags()
                                {Value = -1, Label = "其他", IsOtherOption = true, HasChildren = false});    
                        }
                        
                        subCategories.Clear();
                        subCategories.AddRange(Level3Items.ToList());
                    }
                    
                    break;
            }

            // Level 4 matches no case, so a level-3 choice only updates industryPath.
            SavePath(item, level);
        }
        //缓存已选路径结果
        private void SavePath(AdGroupIndustryTags item,int level)
        {
            // Cuts industryPath back to the root entry, then appends level 1 through the chosen
            // item. Starting from [Root], choosing A gives [Root, A], then B gives [Root, A, B],
            // then C gives [Root, A, B, C]. If the first entry is not the root, nothing is cut and
            // the entries accumulate.
            if (industryPath.Count() >0)
            {
                if (industryPath[0].Key == rootIndustryTags.Value)
                {
                    industryPath = industryPath.Take(1).ToList();
                }
            }

            if (level == 2)
            {
                industryPath.Add(new KeyValuePair<int, string>(item.Value, item.Label));
                return;
            }
            
            if (level == 3)
            {
                industryPath.Add(new KeyValuePair<int, string>(SelectedLevel1Item.Value, SelectedLevel1Item.Label));

                // An item with Value 0 is stored under key -1 as its label and OtherInput joined
                // by '-'. The synthetic "其他" node has Value -1, so it is stored as (-1, "其他"),
                // which CheckConfirm later expands.
                if (item.Value == 0)
                {
                    industryPath.Add(new KeyValuePair<int, string>(-1,item.Label+"-"+item.OtherInput));
                }
                else
                {
                    industryPath.Add(new KeyValuePair<int, string>(item.Value, item.Label));    
                }
                return;
            }
            if (level == 4)
            {
                industryPath.Add(new KeyValuePair<int, string>(SelectedLevel1Item.Value, SelectedLevel1Item.Label));
                industryPath.Add(new KeyValuePair<int, string>(SelectedLevel2Item.Value, SelectedLevel2Item.Label));

                if (item.Value == 0)
                {
                    industryPath.Add(new KeyValuePair<int, string>(-1,item.Label+"-"+item.OtherInput));
                }
                else
                {
                    industryPath.Add(new KeyValuePair<int, string>(item.Value, item.Label));
                }
            }
        }
        //更新搜索结果查询
        private void UpdateFilteredItems()
        {
            // Empty search text or an unloaded tree empties and hides the drop-down.
            if (string.IsNullOrEmpty(SearchText) || AllItems == null)
            {
                FilteredItems.Clear();
                IsDropDownVisible = false; // 隐藏下拉
                return;
            }

            // 匹配包含子字符串的项
            var filtered = AllItems
                .Where(item => item.IndexOf(SearchText, StringComparison.OrdinalIgnoreCase) >= 0)
                .ToList();

            // Matching is a case-insensitive substring search over full label paths, so "ab" finds
            // "Root>Abc>X".
            FilteredItems.Clear();
            foreach (var item in filtered)
                FilteredItems.Add(item);
            
            IsDropDownVisible = FilteredItems.Any(); // 有结果显示下拉，无结果隐藏
        }
        //生成业务打标页面输出图json信息结果
        public string GetIndustrySelectResult()
        {
            // Built from industryPath as it stands, including any "其他-" text that CheckConfirm
            // wrote in.
            return GenerateJson(industryPath);
        }

        private string GenerateJson(List<KeyValuePair<int, string>> list)
        {

            // Ids go to industryTags.path without any -1 entries, and titles are joined by '>'
            // with the first -1 entry appended last. For example, [(1,Root),(5,A),(-1,其他-xyz)]
            // gives path [1,5] and title "Root>A>其他-xyz".
            var kvOtherPair = list.FirstOrDefault(item => item.Key == -1);  
            
            // 提取非 -1 的键值对
            var industryTagsPath = list
                .Where(item => item.Key != -1)
                .Select(item => item.Key);  
            
            // 拼接非 -1 的值
            string industryTagsTitle = string.Join(">", 
                list.Where(item => item.Key != -1)
                    .Select(item => item.Value));
            
            // 如果存在 Key = -1 的元素，则在拼接值的末尾加上它
            if (kvOtherPair.Key == -1) // 安全检查是否为默认值
            {
                // A missing -1 entry yields default(KeyValuePair) with key 0, so the key test
                // separates found from not found.
                industryTagsTitle += $">{kvOtherPair.Value}";
            }
            
            // 创建 industryTags 对象
            var industryTagsObj = new
            {
                industryTags = new
                {
                    path = industryTagsPath.ToList() // 转换为 List<int> 并转换为 JSON
                },
                industryTagsTitle = industryTagsTitle
            };

            // 序列化为 JSON 字符串
            return JsonConvert.SerializeObject(
                value: industryTagsObj,
                formatting: Newtonsoft.Json.Formatting.None // 使用 Indented 可以让 JSON 格式更好看
            );
        }
        
        //点击完成时check
        private bool CheckConfirm()
        {
            // An "其他" choice needs free text. The stored (-1, "其他") entry is then rewritten to
            // "其他-" plus that text, so GenerateJson emits it.
            if (currentIndustryTags!=null && currentIndustryTags.IsOtherOption)
            {
                if (string.IsNullOrEmpty(currentIndustryTags.OtherInput))
                {
                    PathError="请先填写其他业务点内容";
                    return false;
                }
                //缓存
                var indexPair = industryPath.FirstOrDefault(kv => kv.Key == -1); // 通过键而非完整的 KeyValuePair 查询

                if (!indexPair.Equals(default(KeyValuePair<int, string>)) && indexPair.Value == "其他")
                {
                    int index = industryPath.IndexOf(indexPair); // 找到元素的位置

                    if (index >= 0)
                    {
                        industryPath[index] = new KeyValuePair<int, string>(indexPair.Key, "其他-" + currentIndustryTags.OtherInput); // 更新值
                    }
                }
                return true;
            }           
            
            // Otherwise the label path must equal a search key, and keys exist only for leaves, so
            // stopping at an inner node fails.
            var targetPath=string.Join(">",industryPath.Select(item=>item.Value)); 
            
            if (AllItems.Contains(targetPath))
            {
                return true;
            }
            PathError="请选择终极节点";
            return false;
        }

        private void OnConfirm(object win)
        {
            if (!CheckConfirm())
            {
                return;
            }
            // Result is set only after validation passes; a failed check leaves the window open
            // with PathError shown.
            Result=MessageBoxResult.OK;
            ((Window) win).Close();
        }

        private void OnCancle(object win)
        {
            // Cancel closes without validation, and industryPath keeps whatever was selected.
            Result = MessageBoxResult.Cancel;
            ((Window) win).Close();
        }
    }
}
