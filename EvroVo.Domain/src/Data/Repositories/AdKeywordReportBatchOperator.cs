/*
 * Forwards keyword IDs to a batch processor that cuts them into slices of BatchSize and hands each
 * slice to the supplied action as a long array. SendData, CompleteSendData and Completion pass
 * straight through to that processor. Callers send IDs, call CompleteSendData once, and then await
 * Completion.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using EvroVo.Common.Utils;

namespace EvroVo.Domain.Data.Repositories
{
    /// <summary>
    /// 关键词报表的分批处理：送入的线上关键词ID每满一批交给处理方法（在另一线程上依次执行），
    /// 不足一批的余数在CompleteSendData后处理
    /// </summary>
    public class AdKeywordReportBatchOperator : IBatchOperateProcessor<long>
    {
        /// <summary>
        /// 每批的关键词数
        /// </summary>
        public const int BatchSize = 1000;

        private readonly IBatchOperateProcessor<long> _Processor;

        public AdKeywordReportBatchOperator(Action<IEnumerable<long>> operate)
        {
            _Processor = BatchOperateProcessBuilder.Define
                .BuildSlice<long>(BatchSize)
                .BuildOperate<long[]>(ids => operate(ids))
                .CompleteBuild<long>();
        }

        public Task<bool> SendData(long data)
        {
            return _Processor.SendData(data);
        }

        public void CompleteSendData()
        {
            _Processor.CompleteSendData();
        }

        public Task Completion => _Processor.Completion;
    }
}
