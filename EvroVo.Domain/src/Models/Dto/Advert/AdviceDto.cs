/*
 * Plain data holders with no logic. Industry carries an id, Fid, level, name and a list of name
 * strings. SuggestTagsResultDto implements IDto with a long Total and a word sequence, which is
 * null until set.
 */
namespace EvroVo.Domain.Models.Dto.Advert
{
    public class Industry
    {
        public int Id { get; set; }

        public int Fid { get; set; }

        public int Level { get; set; }

        public string Name { get; set; }

        public System.Collections.Generic.List<string> NamePath { get; set; }
    }

    public class SuggestTagsResultDto : IDto
    {
        /// <summary>
        /// 建议词搜索结果数
        /// </summary>        
        public long Total
        {
            get;
            set;
        }

        /// <summary>
        /// 建议词搜索结果
        /// </summary>            
        public System.Collections.Generic.IEnumerable<string> word
        {
            get;
            set;
        }
    }
}
