/*
 * Holds keyword data and the results of keyword add and update calls. KeywordsOutput.ToEntity
 * turns one keyword record into an AdSearchKeywords entity. It seeds the editable fields and their
 * Backup copies with the same value, while bid, score, status and review fields are copied once.
 * KeywordsUpdateResultDto and KeywordsAddResultDto each keep the raw JSON strings of a response
 * and expose ConvertRaw, which parses them into typed lists. ConvertRaw has to be called before
 * those lists are read.
 */
using EvroVo.Common.Utils;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using RestSharp.Deserializers;
using NewLife;

namespace EvroVo.Domain.Models.Dto
{
    public class KeywordsOutput : IDto
    {
        /// <summary>
        /// 关键词ID
        /// </summary>
        public long id { get; set; }

        /// <summary>
        /// 推广组ID
        /// </summary>
        public long ad_group_id { get; set; }

        /// <summary>
        /// 账户ID
        /// </summary>
        public long ad_user_id { get; set; }

        /// <summary>
        /// 关键词
        /// </summary>
        public string keyword { get; set; }

        /// <summary>
        /// 当前出价
        /// </summary>
        public decimal? key_price { get; set; }

        /// <summary>
        /// 首位价格
        /// </summary>
        public decimal? min_price { get; set; }

        /// <summary>
        /// 出价低于当前出价后3名出价
        /// </summary>
        public decimal? left3_price { get; set; }

        /// <summary>
        /// 当前出价往下最近的价格
        /// </summary>
        public decimal? left_price { get; set; }

        /// <summary>
        ///  质量度
        /// </summary>
        public int? score { get; set; }

        /// <summary>
        ///  移动质量度
        /// </summary>
        public int? mscore { get; set; }

        /// <summary>
        /// 匹配模式	
        /// </summary>
        public int? matchType { get; set; }

        /// <summary>
        /// 关键词单独的访问URL
        /// </summary>
        public string key_url { get; set; }

        /// <summary>
        /// 关键词单独的移动访问URL
        /// </summary>
        public string m_key_url { get; set; }

        /// <summary>
        /// 转化必备参数
        /// </summary>
        public string deeplink_url { get; set; }

        /// <summary>
        /// 状态	
        /// </summary>
        public int? status { get; set; }
        public int? sys_status { get; set; }
        public int? m_sys_status { get; set; }

        public string create_time { get; set; }

        public string update_time { get; set; }

        /// <summary>
        /// 拒绝原因
        /// </summary>
        [DeserializeAs(Name = "cause")]
        public string RejectCause { get; set; }

        /// <summary>
        /// 移动拒绝原因
        /// </summary>
        [DeserializeAs(Name = "m_cause")]
        public string MRejectCause { get; set; }

        /// <summary>
        /// 通配符
        /// </summary>
        [DeserializeAs(Name = "wildcard_tag")]
        public int? IsWildcard { get; set; }

        /// <summary>
        /// 未通过语义匹配的原因
        /// </summary>
        [DeserializeAs(Name = "tag_cause")]
        public string WildcardCause { get; set; }

        /// <summary>
        /// 字段标签，用来筛选
        /// </summary>
        [DeserializeAs(Name = "tag")]
        public string Tag { get; set; }

        /// <summary>
        /// Keyword, match type, price, URLs, deep link, status and Tag get Backup twins equal to
        /// the incoming value, so the entity starts with no pending edits. min_price, left3_price,
        /// left_price, score, mscore, the display statuses and the reject and wildcard details have
        /// no Backup and are copied as they are.
        /// </summary>
        public AdSearchKeywords ToEntity()
        {
            var entity = new AdSearchKeywords()
            {
                AdSearchKeywordsID = id, AdGroupID = ad_group_id, AdUserID = ad_user_id
                , Keyword = keyword, KeywordBackup = keyword
                , MatchType = matchType, MatchTypeBackup = matchType
                , Price = key_price, PriceBackup = key_price
                , Url = key_url, UrlBackup = key_url
                , MUrl = m_key_url, MUrlBackup = m_key_url
                , DeepLinkUrl = deeplink_url, DeepLinkUrlBackup = deeplink_url
                , Status = status, StatusBackup = status
            };
            entity.MinPrice = this.min_price;
            entity.Left3Price = this.left3_price;
            entity.LeftPrice = this.left_price;
            entity.Score = this.score;
            entity.MScore = this.mscore;

            //给本地状态默认赋值
            entity.LocalStatus = 0;

            //给保存在本地的数据（敏感信息及系统处理过的数据）赋值
            entity.DisplayStatus = sys_status;
            entity.MDisplayStatus = m_sys_status;

            //拒绝原因
            entity.RejectCause = RejectCause;
            entity.MRejectCause = MRejectCause;

            //是否通配符
            entity.IsWildcard = IsWildcard;

            //未通过语义匹配的原因
            entity.WildcardCause = WildcardCause;

            entity.Tag = entity.TagBackup = Tag;

            return entity;
        }

    }

    /// <summary>
    /// Failures holds the raw JSON text, and FailureList is filled only by ConvertRaw. KeywordIds,
    /// FailKeywordIds and AffectedRecords are not touched by ConvertRaw.
    /// </summary>
    public class KeywordsUpdateResultDto : IDto
    {
        /// <summary>
        /// 修改成功的关键词Id
        /// </summary>
        public List<long> KeywordIds { get; set; }

        /// <summary>
        /// 修改失败的关键词ID
        /// </summary>
        public List<long> FailKeywordIds { get; set; }

        /// <summary>
        /// 修改成功的记录数
        /// </summary>
        public int AffectedRecords { get; set; }

        /// <summary>
        /// 失败的关键词Id列表
        /// </summary>
        public List<Failure> FailureList { get; set; }

        /// <summary>
        /// 失败的关键词Id列表(格式：key为在本次修改中的顺序，value为关键词Id)
        /// </summary>
        public string Failures { get; set; }

        /// <summary>
        /// 属性“Failures”是失败的关键词Id列表(格式为{key：keyId,value：{errno：1000,message：””}})
        /// code是错误码，详情参见错误码一览表;
        /// message是自定义信息，请参照api文档获取message具体含义。
        /// </summary>
        /// <returns></returns>
        public void ConvertRaw()
        {
            // Only the object form is handled: each key is taken as a keyword ID, and the code is
            // read from the value's code property. Entries are kept in JSON key order without
            // sorting, and Message is not read here. Example: {"123":{"code":1000}} gives one
            // Failure with ID 123 and Code 1000. An array payload, "{}", "[]" or empty text leaves
            // FailureList as it was.
            if (!string.IsNullOrEmpty(Failures))
            {
                if (Failures != "{}" && Failures != "[]")
                {
                    var weakType = JsonConvert.DeserializeObject(Failures);
                    if (weakType is JObject)
                    {
                        var jsonObject = weakType as JObject;
                        FailureList = new List<Failure>();
                        foreach (var item in jsonObject)
                        {
                            var temp = item.Value;
                            var failure = new Failure();
                            failure.ID = item.Key.ToLong();
                            failure.Code = temp["code"].ToInt();

                            FailureList.Add(failure);
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// ConvertRaw parses KeywordIdList and Failures. ExistId stays raw text and ConvertRaw does not
    /// read it.
    /// </summary>
    public class KeywordsAddResultDto : IDto
    {
        /// <summary>
        /// 添加成功的推广组id列表
        /// </summary>
        public List<long> Success { get; set; }

        /// <summary>
        /// 成功的关键词Id列表(格式：key为在本次添加中的顺序，value为关键词Id)
        /// </summary>
        public string KeywordIdList { get; set; }

        /// <summary>
        /// 失败的关键词的keyId列表(相同推广组下对已有相同关键词执行添加操作时，会返回keyId。)
        /// </summary>
        public string ExistId { get; set; }

        /// <summary>
        /// 失败的关键词Id列表
        /// </summary>
        public List<Failure> FailureList { get; set; }

        /// <summary>
        /// 失败的关键词Id列表(格式：key为在本次添加中的顺序，value为创意Id)
        /// </summary>
        public string Failures { get; set; }

        /// <summary>
        /// Array payloads are taken in order. Object payloads are keyed by position in the request
        /// and sorted by that key, so Success lines up with the keywords as they were sent. Failure
        /// entries here read code and message rather than errno. Blank, "{}" and "[]" texts are
        /// skipped and leave the lists unchanged.
        /// </summary>
        public void ConvertRaw()
        {
            if (!string.IsNullOrWhiteSpace(KeywordIdList) && KeywordIdList != "{}" && KeywordIdList != "[]")
            {
                Success = new List<long>();
                //key：值为padId在本次推广计划添加请求中的“顺序号”（从0开始），
                //value：为padId。返回的格式可能是JArray，也可能是JObject，所以需用weakType。
                var weakType = JsonConvert.DeserializeObject(KeywordIdList);
                var type = weakType.GetType();
                if (type == typeof(JArray))
                {
                    var array = (JArray)weakType;
                    foreach (var item in array)
                    {
                        // (long)item uses JToken's explicit conversion, which throws for an
                        // element that cannot be read as a number.
                        Success.Add((long)item);
                    }
                }
                else if (type == typeof(JObject))
                {
                    var jsonObject = (JObject)weakType;

                    var pairs = new Dictionary<int, long>();

                    foreach (var kv in jsonObject)
                    {
                        // Example: {"0":9001,"2":9003,"1":9002} is sorted to positions 0, 1 and 2,
                        // giving Success = [9001, 9002, 9003]. Keys that convert to the same int
                        // make Dictionary.Add throw.
                        pairs.Add(kv.Key.ToInt(), kv.Value.ToLong());
                    }

                    //保证扔出的顺序和传剑的顺序一致
                    foreach (var pair in pairs.OrderBy(k => k.Key))
                    {
                        Success.Add(pair.Value);
                    }
                }
            }

            // Unlike the update result, Failures here may be an array or an object. In the object
            // form the keys are request positions rather than keyword IDs, so Failure.ID is not
            // assigned.
            if (!string.IsNullOrWhiteSpace(Failures) && Failures != "{}" && Failures != "[]")
            {
                var weakType = JsonConvert.DeserializeObject(Failures);
                var type = weakType.GetType();
                if (type == typeof(JArray))
                {
                    var array = (JArray)weakType;
                    FailureList = new List<Failure>();
                    foreach (var item in array)
                    {
                        var failure = new Failure();
                        failure.Code = item.Value<int>("code");
                        failure.Message = item.Value<string>("message");
                        FailureList.Add(failure);
                    }
                }
                else if (type == typeof(JObject))
                {
                    var jsonObject = (JObject)weakType;

                    FailureList = new List<Failure>();


                    var pairs = new Dictionary<int, JToken>();

                    foreach (var kv in jsonObject)
                    {
                        pairs.Add(kv.Key.ToInt(), kv.Value);
                    }

                    //保证扔出的顺序和传剑的顺序一致
                    foreach (var pair in pairs.OrderBy(k => k.Key))
                    {
                        var item = pair.Value;
                        var failure = new Failure();
                        failure.Code = item.Value<int>("code");
                        failure.Message = item.Value<string>("message");
                        FailureList.Add(failure);
                    }
                }
            }
        }
    }
}
