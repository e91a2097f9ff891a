/*
 * Two keyword recommendation modes, by word (1) or by account (2).
 */
namespace EvroVo.Domain.Models
{
    public enum KeywordRecommandReStyle
    {
        RecommandByWord = 1,
        RecommandByAccount =2
    }
}
