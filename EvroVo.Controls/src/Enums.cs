namespace EvroVo.Controls
{
    /// <summary>
    /// Which dates a CustomDateSpanSelect offers.
    /// </summary>
    public enum DataSpanLimit
    {
        Any,
        Last90Days,
        From2012ToYesterday,
    }

    /// <summary>
    /// Default shows only page buttons; Complex adds the page-number box and its confirm button.
    /// </summary>
    public enum PagerType
    {
        Default,
        Complex,
    }

    public enum StarType
    {
        Empty,
        Half,
        Full,
    }

    /// <summary>
    /// What a TagIndicatorBtn shows: no tags gives Text, one tag OnlyIcon, several Icon (with the count).
    /// </summary>
    public enum TagIndicatorBtnContent
    {
        Text,
        OnlyIcon,
        Icon,
    }

    /// <summary>
    /// Where a progress dialog shows a message.
    /// </summary>
    public enum UIPostion
    {
        ProgressTip,
    }
}
