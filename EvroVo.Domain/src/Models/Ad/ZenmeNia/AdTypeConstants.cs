/*
 * Gives the advanced style numbers as compile-time int constants, each the value of a ZenmeNiaType
 * member, so they can serve as int switch labels and attribute arguments without a cast. Because
 * each is cast from the enum, they follow its values whenever the code is rebuilt.
 */
namespace EvroVo.Domain.Models.Ad.ZenmeNia
{
    /// <summary>
    /// AdZenmeNia.AdType values of the advanced styles, the numbers of ZenmeNiaType.
    /// </summary>
    public static class AdTypeConstants
    {
        public const int ZENMENIA_NAVIGATION = (int)ZenmeNiaType.Guide;
        public const int ZENMENIA_OUTSIDE_WINDOW = (int)ZenmeNiaType.Window;
        public const int ZENMENIA_PRODUCT_LIST = (int)ZenmeNiaType.List;
        public const int ZENMENIA_LINK = (int)ZenmeNiaType.Link;
        public const int ZENMENIA_COMBINATION_LINKS = (int)ZenmeNiaType.SubLink;
        public const int ZENMENIA_PICTURE = (int)ZenmeNiaType.Laimg;
        public const int ZENMENIA_PICTURE_LINKS = (int)ZenmeNiaType.LaimgSublinks;
        public const int ZENMENIA_QUESTION_LIST = (int)ZenmeNiaType.Question;
        public const int ZENMENIA_SHORT_NAVIGATION = (int)ZenmeNiaType.ShortGuide;
        public const int ZENMENIA_VIDEO = (int)ZenmeNiaType.Video;
        public const int ZENMENIA_BRAND_PROMOTION = (int)ZenmeNiaType.BrandPromotion;
        public const int ZENMENIA_BRAND_PRODUCT = (int)ZenmeNiaType.BrandProduct;
    }
}
