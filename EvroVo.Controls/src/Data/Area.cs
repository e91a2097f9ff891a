namespace EvroVo.Controls.Data
{
    /// <summary>
    /// A region: its code, name, level and the code of the region it lies in.
    /// </summary>
    public class Area
    {
        public int AreaCode { get; set; }

        public string AreaName { get; set; }

        public int AreaLevel { get; set; }

        public int ParentAreaCode { get; set; }
    }
}
