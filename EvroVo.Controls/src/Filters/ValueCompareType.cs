namespace EvroVo.Common.Entities.Enums
{
    /// <summary>
    /// How a filter compares a value, in the order of the compare-type choices (their index is the value).
    /// </summary>
    public enum ValueCompareType
    {
        Equals,
        GreaterThan,
        LessThan,
    }
}
