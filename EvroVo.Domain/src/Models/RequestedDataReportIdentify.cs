/*
 * Remembers the parameters of the last report request so a caller can tell whether a new request
 * is needed. Being a struct, it is copied on assignment, so recording and checking must happen on
 * the same stored instance.
 */
using System.Collections;

namespace EvroVo.Domain.Models
{
    /// <summary>
    /// 确保该请求是否需要发送至服务端
    /// </summary>
    public struct RequestedDataReportIdentify
    {
        private bool _HasRequested;

        private IList _ItemsSource;

        private long _ItemsCount;

        private long _UserId;

        private MaterialReportChangeModel _MaterialReportSelectModel;


        /// <summary>
        /// Returns true until something is recorded, and afterwards whenever the list reference,
        /// its current Count, the user or the model reference differs. The itemsCount argument is
        /// not compared; the list's live Count is checked against the recorded count instead.
        /// </summary>
        public bool IsRequestedDataReportExceed(long userId, IList itemsSource, long itemsCount, MaterialReportChangeModel materialReportChangeModel)
        {
            if (!this._HasRequested)
                return true;

            if (_ItemsSource != itemsSource)
                return true;

            if (itemsSource != null && _ItemsCount != itemsSource.Count)
                return true;

            if (_UserId != userId)
                return true;

            if (_MaterialReportSelectModel != materialReportChangeModel)
                return true;

            return false;
        }

        /// <summary>
        /// Passing hasRequested false keeps the next check returning true.
        /// </summary>
        public void RecordDataReportIdentify(long userId, IList itemsSource, long itemsCount, MaterialReportChangeModel materialReportChangeModel, bool hasRequested = true)
        {
            this._UserId = userId;

            this._ItemsSource = itemsSource;

            this._ItemsCount = itemsCount;

            this._HasRequested = hasRequested;

            this._MaterialReportSelectModel = materialReportChangeModel;
        }
    }
}
