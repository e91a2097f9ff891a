namespace EvroVo.Common.Constants
{
    /// <summary>
    /// Images the views show, as pack URIs.
    /// </summary>
    public static class ImageConstants
    {
        /// <summary>
        /// Shown beside the progress of a confirmed batch action.
        /// </summary>
        public const string ConfirmImageSource = "pack://application:,,,/EvroVo.Module.Material;component/src/Images/confirm.png";
    }
}
