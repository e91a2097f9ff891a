/*
 * Feeds items into the first block of a linked pipeline and exposes the last block's Completion.
 * Because the links propagate completion, calling CompleteSendData after the final SendData lets
 * Completion finish once every item has drained through.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Threading.Tasks.Dataflow;

namespace EvroVo.Common.Utils
{
    class BatchOperateProcessor<TSource> : IBatchOperateProcessor<TSource>
    {
        IEnumerable<IDataflowBlock> _InnerBlocks;
        public BatchOperateProcessor(List<IDataflowBlock> blocks)
        {
            _InnerBlocks = blocks;
        }

        public Task<bool> SendData(TSource data)
        {
            if (_InnerBlocks == null || _InnerBlocks.Count() == 0)
            {
                throw new Exception("数据块尚未定义");
            }
            else
            {
                // SendAsync waits while a bounded first block is full, and its task yields false
                // if the block declines the item, for example after completion.
                return DataflowBlock.SendAsync(_InnerBlocks.First() as ITargetBlock<TSource>, data);
            }
        }
        public void CompleteSendData()
        {
            _InnerBlocks.First().Complete();
        }

        public Task Completion
        {
            get
            {
                return _InnerBlocks == null || _InnerBlocks.Count() == 0 ? null : _InnerBlocks.Last().Completion;
            }
        }
    }
}
