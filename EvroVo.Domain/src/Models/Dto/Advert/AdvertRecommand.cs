namespace EvroVo.Domain.Models.Dto.Advert
{
    /// <summary>
    /// Suggested ad text with its click-through rate and clicks.
    /// </summary>
    public class AdvertRecommand
    {
        /// <summary>
        /// 标题
        /// </summary>
        public string Title { get; set; }

        /// <summary>
        /// 描述1
        /// </summary>
        public string Desc1 { get; set; }

        /// <summary>
        /// 描述2
        /// </summary>
        public string Desc2 { get; set; }

        /// <summary>
        /// ctr
        /// </summary>
        public decimal Ctr { get; set; }

        /// <summary>
        /// ctr高
        /// </summary>
        public bool IsHeighCtr { get { return Ctr >= 0.005M; } }

        /// <summary>
        /// 点击量
        /// </summary>
        public int Pv { get; set; }

        /// <summary>
        /// 点击大
        /// </summary>
        public bool IsHeighPv { get { return Pv >= 1000 || (Ctr < 0.005M && Pv >= 500); } }
        
    }
}
