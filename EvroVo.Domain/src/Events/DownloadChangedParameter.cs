/*
 * Event payload holding one IsEmpty flag, set from the constructor's optional argument, which
 * defaults to false.
 */
namespace EvroVo.Domain.Events
{
    public class DownloadChangedParameter
    {
        public bool IsEmpty { get; set; } = false;

        /// <param name="isEmpty">是否仅刷新服务类型为空的数据</param>
        public DownloadChangedParameter(bool isEmpty = false)
        {
            IsEmpty = isEmpty;
        }
    }
}
