/*
 * Plain data-transfer shapes with no behaviour: a tag binding for a keyword, a keyword update
 * built on SimpleModel, and status records for keywords, adverts and ZenmeNia entries. Each status
 * record is keyed by a local database ID plus a second long ID.
 */
namespace EvroVo.Domain.Models
{
    public class SimpleTagBindModel
    {
        public long ID { get; set; }

        public int TagStatus { get; set; }

        public string Tag { get; set; }

        public string Keyword { get; set; }
    }

    /// <summary>
    /// Adds a tag status and an ad group's local id to whatever SimpleModel carries.
    /// </summary>
    public class SimpleKeywordUpdateModel : SimpleModel
    {
        public int TagStatus { get; set; }
        public int AdGroupLocalID { get; set; }
    }

    public class SimpleKeywordModel
    {
        /// <summary>
        /// 本地数据库关键词 ID  唯一字段
        /// </summary>
        public long ID { get; set; }

        public long AdSearchKeywordsID { get; set; }

        /// <summary>
        /// Statuses are nullable so an unknown state stays null rather than 0. Each status and
        /// reject cause has an M-prefixed counterpart of the same type.
        /// </summary>
        public int? DisplayStatus { get; set; }
        public int? MDisplayStatus { get; set; }
        public string RejectCause { get; set; }
        public string MRejectCause { get; set; }

        /// <summary>
        /// 1 是通配词  0 不是通配词语
        /// </summary>
        public int? IsWildcard { set; get; }
        /// <summary>
        /// 通配词原因
        /// </summary>
        public string WildcardCause { set; get; }
    }

    public class SimpleAdvertModel
    {
        /// <summary>
        /// 本地数据库关键词 ID  唯一字段
        /// </summary>
        public long ID { get; set; }

        public long AdAdvertID { get; set; }

        public int? DisplayStatus { get; set; }
        public int? MDisplayStatus { get; set; }
        public string RejectCause { get; set; }
        public string MRejectCause { get; set; }
    }

    public class SimpleZenmeNiaModel
    {
        /// <summary>
        /// 本地数据库关键词 ID  唯一字段
        /// </summary>
        public long ID { get; set; }

        public long AdZenmeNiaID { get; set; }

        /// <summary>
        /// Unlike the keyword and advert shapes, this one has a single status and cause pair.
        /// </summary>
        public int? DisplayStatus { get; set; }
        public string RejectCause { get; set; }
    }
}
