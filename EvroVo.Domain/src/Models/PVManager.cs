/*
 * Collects usage records published through the event aggregator and uploads them to the service.
 * OnAddPV runs on a background thread, appends each record to Queue under lockObj, and forwards it
 * to StatAgent as an error or an event. Start runs Upload at once and then every five minutes.
 * Each run moves Queue into ConsumeQueue under the lock, clears Queue, and hands the list to
 * CommonHelper.BatchProcess with size 500, calling BatchSavePV per list. It counts successes and
 * failures, then nulls ConsumeQueue. One instance is created eagerly and reached through Current.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Prism.Events;
using CommonServiceLocator;
using EvroVo.Domain.Events;
using System.Threading;
using EvroVo.Domain.Services;
using EvroVo.Common.Utils;
using EvroVo.Domain.Models.Weldetro;
using NewLife;

namespace EvroVo.Domain.Models
{
    public class PVManager
    {
        #region Fields

        List<PVModel> _Queue;
        List<PVModel> _ConsumeQueue;

        IEventAggregator _ea;

        static object lockObj = new object();

        Timer timer;

        #endregion

        #region Properties

        public List<PVModel> Queue
        {
            get { return _Queue; }
            private set { _Queue = value; }
        }
        public List<PVModel> ConsumeQueue
        {
            get { return _ConsumeQueue; }
            private set { _ConsumeQueue = value; }
        }

        IDianjingService Service;

        int executeCount, successCount, errorCount;

        private static PVManager _Current = new PVManager();
        public static PVManager Current
        {
            get
            {
                return _Current;
            }
        }
        #endregion

        #region Ctor

        private PVManager()
        {
            _Queue = new List<PVModel>();

            _ea = ServiceLocator.Current.GetService(typeof(IEventAggregator)) as IEventAggregator;
            Service = ServiceFactory.GetService<Services.IDianjingService>();

            // BackgroundThread runs OnAddPV off the publisher's thread, which is why Queue is
            // locked.
            _ea.GetEvent<PVAddEvent>().Subscribe(OnAddPV, ThreadOption.BackgroundThread);
        }

        #endregion

        #region Methods

        void OnAddPV(PVModel model)
        {
            lock (lockObj)
            {
                Queue.Add(model);
            }

            if (model.pv_type == PVType.Exception)
            {
                WeldeTro.StatAgent?.OnError(model.exception);
            }
            else
            {
                WeldeTro.StatAgent?.OnEvent(model.pv_type.GetDescription(), null, model.pv_value, model.properties);
            }
        }

        public void Start()
        {
            // The callback gets a null state. The first run is immediate, then repeats every
            // 300000 ms.
            timer = new Timer(Upload, null, 0, 5 * 60 * 1000);
        }

        /// <summary>
        /// 上传统计数据
        /// </summary>
        /// <param name="state"></param>
        public void Upload(object state = null)
        {
            // StatAgent is null where the agent could not be built (Bootstrapper logs that): the PVs still go to the API.
            WeldeTro.StatAgent?.UploadNow();

            // Runs only when no earlier batch is still pending and something is queued; otherwise
            // this run only flushes StatAgent.
            if ((ConsumeQueue == null || ConsumeQueue.Count == 0) &&
                Queue.Count != 0)
            {
                executeCount++;

                lock (lockObj)
                {
                    // A snapshot taken under the lock, so records added during the upload stay in
                    // Queue for the next run.
                    ConsumeQueue = Queue.ToList();
                    Queue.Clear();
                }

                CommonHelper.BatchProcess(ConsumeQueue, list =>
                 {
                     if (Service.BatchSavePV(list).Errno == 0)
                     {
                         // Counts batches by the service's error number, where zero is a success.
                         successCount++;
                     }
                     else
                     {
                         errorCount++;
                     }
                 }, 500);

                ConsumeQueue = null;
            }
        } 
        #endregion
    }
}
