namespace EvroVo.Common.Utils
{
    /// <summary>
    /// CSV形式ファイル解析用リーダインターフェイス
    /// </summary>
    /// <see cref="CsvReader"/>
    public interface ICsvReader
    {
        /// <summary>
        /// The index is zero-based, below FieldsCount.
        /// </summary>
        string this[int index] { get;}

        int FieldsCount { get;}
    }
}
