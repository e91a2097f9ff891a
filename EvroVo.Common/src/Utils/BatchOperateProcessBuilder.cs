/*
 * Assembles a TPL Dataflow pipeline in call order. Each Build method appends a transform, batching
 * or action block to one list, and CompleteBuild links each block to the next with completion
 * propagation, then hands the list to a BatchOperateProcessor.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks.Dataflow;

namespace EvroVo.Common.Utils
{
    public class BatchOperateProcessBuilder
    {
        List<IDataflowBlock> _InnerBlocks = new List<IDataflowBlock>();
        private BatchOperateProcessBuilder() { }
        public static BatchOperateProcessBuilder Define
        {
            get {
                return new BatchOperateProcessBuilder();
            }
        }

        /// <summary>
        /// catchSize becomes BoundedCapacity. Below the default int.MaxValue, senders wait once
        /// that many items are buffered.
        /// </summary>
        public BatchOperateProcessBuilder BuildTransform<TSource, TTargert>(Func<TSource, TTargert> transformFunc, int maxDegreeOfParallelism = 1, int catchSize = int.MaxValue)
        {
            TransformBlock<TSource, TTargert> block = new TransformBlock<TSource, TTargert>(transformFunc, new ExecutionDataflowBlockOptions() { MaxDegreeOfParallelism = maxDegreeOfParallelism, BoundedCapacity = catchSize });
            _InnerBlocks.Add(block);
            return this;
        }

        public BatchOperateProcessBuilder BuildSlice<TTargert>(int sliceSize, int catchSize = int.MaxValue)
        {
            // Greedy batching emits an array each time sliceSize items arrive, and any remainder
            // goes out as a shorter array when the block completes. For example, 250 items with
            // sliceSize 100 give batches of 100, 100 and 50.
            BatchBlock<TTargert> block = new BatchBlock<TTargert>(sliceSize, new GroupingDataflowBlockOptions() { Greedy = true, BoundedCapacity = catchSize });
            _InnerBlocks.Add(block);
            return this;
        }

        public BatchOperateProcessBuilder BuildOperate<TTargert>(Action<TTargert> operateAction, int maxDegreeOfParallelism = 1, int catchSize = int.MaxValue)
        {
            ActionBlock<TTargert> block = new ActionBlock<TTargert>(operateAction, new ExecutionDataflowBlockOptions() { MaxDegreeOfParallelism = maxDegreeOfParallelism, BoundedCapacity = catchSize });
            _InnerBlocks.Add(block);
            return this;
        }

        public IBatchOperateProcessor<TInput> CompleteBuild<TInput>()
        {
            try
            {
                //组合操作块
                for (int i = 0; i < _InnerBlocks.Count; i++)
                {
                    dynamic currentBlock = _InnerBlocks.ElementAt(i);
                    if (i != _InnerBlocks.Count - 1)
                    {
                        dynamic nextBlock = _InnerBlocks.ElementAt(i + 1);
                        // dynamic defers LinkTo binding to run time, so a block whose output type
                        // differs from the next block's input type fails here and is rethrown
                        // below with its message prefixed.
                        currentBlock.LinkTo(nextBlock, new DataflowLinkOptions() { PropagateCompletion = true });
                    }
                }

                return new BatchOperateProcessor<TInput>(_InnerBlocks);
            }
            catch (Exception ex)
            {
                throw new Exception("数据流的构造错误:" + ex.Message);
            }
        }
    }
}
