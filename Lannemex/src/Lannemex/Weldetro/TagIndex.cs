namespace Lannemex.Weldetro
{
    /// <summary>
    /// Index of an extend tag, sent in the headers as "tag1" to "tag10".
    /// </summary>
    public enum TagIndex
    {
        Tag1,
        Tag2,
        Tag3,
        Tag4,
        Tag5,
        Tag6,
        Tag7,
        Tag8,
        Tag9,
        Tag10
    }
}
