/*
 * Builds the edit model for one or many ZenmeNia items given by their IDs. A single ID loads that
 * item's status from the repository into innerZenmeniaModel before Init runs, then calls
 * ValidateAll if the item was found. Several IDs mark the model as a batch and start
 * CaculateCommon in the background. CaculateCommon asks the repository for the status the items
 * share and fills Status, DisplayState and StatusMask if the query was not cancelled. Null or
 * empty input only clears Status.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using EvroVo.Domain.Data;
using EvroVo.Domain.Models;
using EvroVo.Domain.Models.Dto.ZenmeNia;
using NewLife;

namespace EvroVo.Module.Material.ViewModels
{
    public class ZenmeNiaAllEditModel : ZenmeNiaEditModel<ZenmeNiaItemModel>
    {

        public ZenmeNiaAllEditModel(IEnumerable<long> batchItems = null, int initEditItemCount = 0, ZenmeNiaDeviceType deviceType = ZenmeNiaDeviceType.PC)
            : base(null, initEditItemCount, deviceType)
        {
            if (batchItems != null && batchItems.Count() > 0)
            {
                if (batchItems.Count() == 1)
                {
                    using (var zenmeNiaRepository = DBContext.GetRepository<IAdZenmeNiaRepository>())
                    {
                        // If no item matches, fw is null and the model gets ID 0, so ValidateAll
                        // is skipped later.
                        var fw = zenmeNiaRepository.FindItemsByIds(batchItems, false).FirstOrDefault();
                        innerZenmeniaModel = new ZenmeNiaModel<ZenmeNiaItemModel>
                        {
                            ID = fw?.ID ?? 0,
                            Status = fw?.Status,
                            DisplayStatus = fw?.DisplayStatus,
                        };

                        DisplayState = (innerZenmeniaModel)?.DisplayStatus.GetDescription();
                    }
                }
                else
                {
                    Status = null;

                    isBatch = batchItems.Count() > 1;
                    ErrorCount = 0;
                    ErrorMessages = new List<string>();
                }
            }
            else
            {
                Status = null;
            }

            // Runs after innerZenmeniaModel is set for a single item, so Init sees the loaded state.
            Init(initEditItemCount);

            if (batchItems != null && batchItems.Count() == 1 && innerZenmeniaModel.ID != 0)
            {
                ValidateAll();
            }

            if (batchItems != null && batchItems.Count() > 1)
            {
                // The token source is kept in a field so the running CaculateCommon can be
                // stopped. It is checked after the delay and also passed to the query.
                caculateCommonTaskToken = new CancellationTokenSource();
                CaculateCommon(batchItems, caculateCommonTaskToken.Token);
            }
        }

        /// <summary>
        /// This is async void, so the constructor does not wait for it. Its results arrive later
        /// through Status, DisplayState and StatusMask.
        /// </summary>
        private async void CaculateCommon(IEnumerable<long> batchItems, CancellationToken cancelToken)
        {
            // 如果任务量特别大的话，就直接显示编辑。
            if (batchItems.Count() < 100000)
            {
                StatusMask = "...";
                // A cancellation requested during this 110 ms pause ends the method before any
                // query runs.
                await Task.Delay(110);
                if (cancelToken.IsCancellationRequested)
                {
                    return;
                }
                using (var zenmeNiaRepository = DBContext.GetRepository<IAdZenmeNiaRepository>())
                {
                    ZenmeNiaCommonModel commonModel = await zenmeNiaRepository.QueryCommonStatus(batchItems.ToList(), cancelToken);
                    if (!commonModel.IsCancelled)
                    {
                        innerZenmeniaModel.Status = commonModel.CommonState;
                        RaisePropertyChanged("Status");
                        DisplayState = commonModel.HasCommonDisplayStatus ? commonModel.CommonDisplayStatus.GetDescription() : "<各异>";

                        // A null mask lets the shared status show. When the items' states differ,
                        // the placeholder text is shown instead.
                        StatusMask = commonModel.HasCommonState ? null : "<各异>";


                    }
                }
            }
            else
            {
                // For 100000 or more IDs, no query runs and Status stays as the constructor set
                // it.
                StatusMask = "<编辑>";
            }
        }
    }
}
