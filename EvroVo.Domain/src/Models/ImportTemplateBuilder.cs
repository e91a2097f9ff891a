/*
 * Builds the CSV template users fill in for bulk material import. BuildTemplate produces the
 * ordered column list. Each column's note text and visibility depend on whether the template is
 * for creating or updating, on flags of the passed account, and on Global.CurrentUser.
 * WritTemplateFile writes a GBK-encoded CSV with a row of visible titles, then a row of their
 * notes, then a closing instruction. Both rows filter on IsShow in the same way, so each note
 * lands under its own title.
 */
using EvroVo.Common.Utils;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace EvroVo.Domain.Models
{
    /// <summary>
    /// One template column. IsShow defaults to true, so a column is written unless its initializer
    /// hides it.
    /// </summary>
    public class TemplateColumnItem
    {
        public string Title { get; set; }

        /// <summary>
        /// 单元格批注
        /// </summary>
        public string Description { get; set; }

        /// <summary>
        /// 是否显示
        /// </summary>
        public bool IsShow { get; set; } = true;
    }

    public class ImportTemplateBuilder
    {
        /// <summary>
        /// List order is the CSV column order. isForUpdate mostly swaps between "keeps the original
        /// setting" wording and creation defaults, and it toggles two columns: with true the ID
        /// column is shown and the device column hidden, and with false the reverse.
        /// </summary>
        private static IEnumerable<TemplateColumnItem> BuildTemplate(Account user, bool isForUpdate)
        {
            var columns = new List<TemplateColumnItem>()
            {
                new TemplateColumnItem(){ Title="物料类型", Description="必填，输入“推广计划”或“推广组”或“关键词”或“创意”" },
                new TemplateColumnItem(){ Title="ID", Description="物料ID，请以批量下载的文件内物料ID为准", IsShow=isForUpdate }
            };
            // Each conditional inside the interpolated string picks the update or the creation
            // wording, so one entry serves both templates.
            columns.Add(new TemplateColumnItem() { Title = "推广计划名称", Description = $"必填，最多可输入16个汉字或32字母,{(isForUpdate ? "修改后的计划名称不可与原有计划名称重复" : "计划名不能重复")}" });
            columns.Add(new TemplateColumnItem() { Title = "推广计划预算", Description = $"非必填，区间为30~10000000，不得高于产品线预算，{(isForUpdate ? "不填默认为原数值" : "默认为“不限”")}" });
            // Device targeting appears only in creation templates, the mirror image of the ID
            // column above.
            columns.Add(new TemplateColumnItem() { Title = "推广计划投放设备", Description = "非必填，输入“计算机+移动”或“移动”，默认为“计算机+移动”", IsShow = !isForUpdate });

            columns.Add(new TemplateColumnItem() { Title = "推广计划投放地域", Description = $"非必填，默认为{(isForUpdate ? "原设置" : "“全国”；选择部分地域")}，格式例如：北京市|河北省;石家庄市;邯郸市|湖北省;武汉市；地域包含出价系数的格式为，北京市(1.8)|河北省(2.0);石家庄市(2.0);出价系数范围1.0-10.0" });

            columns.Add(new TemplateColumnItem() { Title = "推广计划搜索地域意图定位", Description = $"非必填，输入“启用”或“关闭”，默认{(isForUpdate ? "原设置" : "启用")}" });
            columns.Add(new TemplateColumnItem() { Title = "推广计划投放时段", Description = $"非必填，格式为：周一;1-19(1.1);21-23(1.2)|周二;0-23(1.3)，默认{(isForUpdate ? "原设置" : "全部时段")}" });
            columns.Add(new TemplateColumnItem() { Title = "移动优质流量时段投放", Description = $"非必填，输入“启用”或“关闭”{(isForUpdate ? "" : "，默认启用")}" });
            columns.Add(new TemplateColumnItem() { Title = "移动优质流量时段溢价系数", Description = $"非必填，{(isForUpdate ? "" : "默认为1，")}范围1.0-10.0" });
            columns.Add(new TemplateColumnItem() { Title = "推广计划开始时间", Description = $"非必填，{(isForUpdate ? "若开始时间被修改则开始时间不能小于当天时间" : "开始时间必须不小于当天")}；日期格式为2016/6/27{(isForUpdate ? "" : "，默认为创建计划当日")}" });

            columns.Add(new TemplateColumnItem() { Title = "推广计划结束时间", Description = $"非必填，结束时间必须不小于开始时间；日期格式为2016/6/27{(isForUpdate ? "" : "，默认为系统最大时间")}" });
            columns.Add(new TemplateColumnItem() { Title = "推广计划否定关键词", Description = "非必填，最长为20个汉字或40个英文，用“;”隔开，最多填写200个，不能重复；不能和精确否定关键词重复" });
            columns.Add(new TemplateColumnItem() { Title = "推广计划精确否定关键词", Description = "非必填，最长为20个汉字或40个英文，用“;”隔开，最多填写400个，不能重复；不能和否定关键词重复" });
            columns.Add(new TemplateColumnItem() { Title = "推广计划启用/暂停", Description = $"非必填，输入“启用”或者“暂停”，{(isForUpdate ? "不填默认为原设置" : "默认启用")}" });
            columns.Add(new TemplateColumnItem() { Title = "推广计划移动搜索出价比例", Description = $"非必填，默认为{(isForUpdate ? "原设置" : "100")}，只能填写10的整数倍，区间为20~990" });
            columns.Add(new TemplateColumnItem() { Title = "推广组名称", Description = $"必填，{(isForUpdate ? "" : "同一推广计划下推广组名称不可重复，")}最多可输入16个汉字或32字母" });
            // The group bid is required when creating but optional when updating, where a blank
            // keeps the original bid.
            columns.Add(new TemplateColumnItem() { Title = "推广组出价", Description = $"{(isForUpdate ? "非必填" : "必填")}，区间为0.30~999.99，不得高于计划预算和产品线预算{(isForUpdate ? "；不填默认为原设置" : "")}" });
            columns.Add(new TemplateColumnItem() { Title = "推广组否定关键词", Description = $"非必填，最长为20个汉字或40个英文，用“;”隔开，最多填写200个，不能重复；不能和精确否定关键词重复" });
            columns.Add(new TemplateColumnItem() { Title = "推广组精确否定关键词", Description = $"非必填，最长为20个汉字或40个英文，用“;”隔开，最多填写400个，不能重复；不能和否定关键词重复" });
            columns.Add(new TemplateColumnItem() { Title = "推广组启用/暂停", Description = $"非必填，输入“启用”或者“暂停”，{(isForUpdate ? "不填默认为原状态" : "默认启用")}" });
            columns.Add(new TemplateColumnItem() { Title = "关键词", Description = $"必填，最长为20个汉字或40个英文{(isForUpdate ? "" : "，一行填写一个")}" });
            columns.Add(new TemplateColumnItem() { Title = "关键词标签", Description = "非必填，单个标签最长为16个汉字或32个英文，用“;”隔开，最多填写11个，必须为账户已有标签，不能重复" });
            // Match-type choices depend on user.IsRefine. Refined accounts get the longer
            // phrase-match list and a different default for new keywords.
            columns.Add(new TemplateColumnItem() { Title = "关键词匹配方式", Description = user.IsRefine ? $"非必填，输入“精确”、“短语-核心包含”、“短语-同义包含”、“短语-精确包含”、“智能短语”、“广泛”，{(isForUpdate ? "不填默认原设置" : "默认为“短语-核心包含”")}" : $"非必填，输入“短语”、“精确”、“广泛”或“智能短语”，{(isForUpdate ? "不填默认原设置" : "默认为“普通短语”")}" });
            columns.Add(new TemplateColumnItem() { Title = "关键词出价", Description = $"非必填，区间为0.30~999.99，{(isForUpdate ? "不填默认原设置" : "默认为组出价")}" });
            columns.Add(new TemplateColumnItem() { Title = "关键词启用/暂停", Description = $"非必填，输入“启用”或者“暂停”，{(isForUpdate ? "不填默认原设置" : "默认启用")}" });
            columns.Add(new TemplateColumnItem() { Title = "关键词链接网址", Description = $"{(isForUpdate ? "" : "非必填，示例：http://www.sample.example，")}需要与注册网址或允许url的主域一致" });
            columns.Add(new TemplateColumnItem() { Title = "关键词移动链接网址", Description = $"{(isForUpdate ? "" : "非必填，示例：http://www.sample.example，")}需要与注册网址或允许url的主域一致" });
            // The app deep-link column exists only for accounts with IsDeepLink; the creative
            // deep-link column further down uses the same rule.
            columns.Add(new TemplateColumnItem() { Title = "关键词应用调起网址", Description = $"{(isForUpdate ? "" : "非必填，")}输入url有效", IsShow = user.IsDeepLink });
            columns.Add(new TemplateColumnItem() { Title = "创意标题", Description = $"{(isForUpdate ? "修改该字段时必填，最长为50个字符" : "必填，标题长度不得超过50字符；每个推广组最多50个创意")}" });
            columns.Add(new TemplateColumnItem() { Title = "创意描述1", Description = $"{(isForUpdate ? "修改该字段时" : "")}必填，最长为80个字符" });
            columns.Add(new TemplateColumnItem() { Title = "创意描述2", Description = $"{(isForUpdate ? "修改该字段时必填" : "非必填")}，最长为80个字符" });
            columns.Add(new TemplateColumnItem() { Title = "创意启用/暂停", Description = $"非必填，输入“启用”或者“暂停”，{(isForUpdate ? "不填默认原设置" : "默认启用")}" });
            columns.Add(new TemplateColumnItem() { Title = "创意显示网址", Description = $"{(isForUpdate ? "输入url有效" : "示例：http://www.sample.example")}，需要与注册网址或允许url的主域一致" });
            columns.Add(new TemplateColumnItem() { Title = "创意链接网址", Description = $"{(isForUpdate ? "输入url有效" : "创意和关键词pc链接，示例：http://www.sample.example")}；需要与注册网址或允许url的主域一致" });
            // On creation, whether the mobile display URL is required depends on
            // user.IsAdvertMUrlWhite. The mobile link column that follows repeats this choice.
            columns.Add(new TemplateColumnItem() { Title = "创意移动显示网址", Description = $"{(isForUpdate ? "输入url与注册信息网址或允许url一致" : (user.IsAdvertMUrlWhite ? "必填，需要与注册网址或允许url的主域一致" : "非必填，需要与注册网址或允许url的主域一致"))}" });
            columns.Add(new TemplateColumnItem() { Title = "创意移动链接网址", Description = $"{(isForUpdate ? "输入url与注册信息网址或允许url一致" : (user.IsAdvertMUrlWhite ? "必填，需要与注册网址或允许url的主域一致" : "非必填，需要与注册网址或允许url的主域一致"))}" });
            columns.Add(new TemplateColumnItem() { Title = "创意应用调起网址", Description = $"{(isForUpdate ? "" : "非必填，")}输入url有效", IsShow = user.IsDeepLink });
            // This check reads Global.CurrentUser, not the user parameter. When IndustryTagsAccess
            // equals 1, the industry column is appended as the last column.
            if (Global.CurrentUser.IndustryTagsAccess == 1)
                columns.Add(new TemplateColumnItem() { Title = "推广组投放业务", Description = $"必填，若未填写，可以在点睛客户端内编辑填写填写示例1：机械设备>五金机械>五金工具>焊条；填写示例2：机械设备>通用机械设备>压缩机>其他-空气压缩机 若客户投放业务特殊，系统没有收录，可以按照示例2填写，支持在三、四级行业下填写其他，横杠符号后边填写具体投放业务" });

            // The value is a List, so the two loops in WritTemplateFile see the same items in the
            // same order.
            return columns;
        }
        public static void WritTemplateFile(string file, bool isForUpdate, Account user)
        {
            // append is false, so an existing file at this path is overwritten.
            using (var stream = new StreamWriter(file, false, Encoding.GetEncoding("GBK")))
            {
                var writer = new CsvWriter(stream);
                var columns = BuildTemplate(user, isForUpdate);
                foreach (var column in columns)
                {
                    if (column.IsShow)
                    {
                        writer.WriteField(column.Title);
                    }
                }
                // Ends the title row; the notes below form the second row.
                writer.NextRecord();
                foreach (var column in columns)
                {
                    if (column.IsShow)
                    {
                        writer.WriteField(column.Description);
                    }
                }
                writer.NextRecord();
                // The closing note goes into a single field of a third row, with no NextRecord
                // after it. It tells the user to delete rows 2 and 3 after filling in the
                // template.
                writer.WriteField("注：只需要填写您需要新增的物料相关必填项。如您在原有推广组内新增创意，仅需填写创意相关的必填项。填写后，请把第2行和第3行删除。");
            }
        }
    }
}
