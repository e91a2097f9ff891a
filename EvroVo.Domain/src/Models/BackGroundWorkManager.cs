/*
 * Keeps at most one background worker per user ID in a single shared instance and answers queries
 * about those workers. RegisterEventSubscribe hooks two Prism events: BackGroundWorkerPostEvent
 * adds a new worker. CurrentUseChangeEvent calls TurnToFront on the current user's worker and then
 * drops it from the dictionary. In the code here, workers are only added through that
 * subscription, so nothing is stored until RegisterEventSubscribe has run. The running checks,
 * counts, lookup and cancel-all methods all read the same dictionary.
 */
using EvroVo.Common.Utils;
using EvroVo.Domain.Events;
using Prism.Events;

 
using System.Threading.Tasks;
using System.Windows;
using System;
using System.Linq;
using System.Collections.Generic;
using System.Collections;

namespace EvroVo.Domain.Models
{
    /// <summary>
    /// 后台任务管理器
    /// </summary>
    public class BackGroundWorkManager
    {
        /// <summary>
        /// 获取<see cref="BackGroundWorkManager"/>的实例
        /// </summary>
        public static BackGroundWorkManager Instance
        {
            // Created on first read and reused after that.
            get
            {
                if (_Instance == null)
                {
                    _Instance = new BackGroundWorkManager();
                }
                return _Instance;
            }
        }

        private static BackGroundWorkManager _Instance = null;

        /// <summary>
        /// 所有的<see cref="IBackGroundWorker"/>的Dictionary
        /// <para>KEY 是用户的ID，Values是相应的BackGroundWorker</para>
        /// </summary>
        private Dictionary<long, IBackGroundWorker> workers = new Dictionary<long, IBackGroundWorker>();

        private BackGroundWorkManager()
        {

        }

        /// <summary>
        /// Calls TurnToFront before removing the entry, so once a worker has been brought forward,
        /// the query methods no longer count or find it. An unknown user ID is ignored.
        /// </summary>
        private void PopBackendWorkerToFront(long userID)
        {
            if (workers.ContainsKey(userID))
            {                
                workers[userID].TurnToFront();
                workers.Remove(userID);
            }
        }

        /// <summary>
        /// Workers are keyed by OperateUserId. A second worker for the same user throws instead of
        /// replacing the first.
        /// </summary>
        private void PushWorkerToBackend(IBackGroundWorker worker)
        {
            if (workers.ContainsKey(worker.OperateUserId))
            {
                throw new Exception("一个账户只能允许一个后台任务");
            }

            workers.Add(worker.OperateUserId, worker);
        }
        /// <summary>
        /// 订阅的响应事件，表示新开启了一个后台任务
        /// </summary>
        /// <param name="worker">相应的任务</param>
        private void OnStartBackGroundWorker(IBackGroundWorker worker)
        {            
            PushWorkerToBackend(worker);
        }


        /// <summary>
        /// 订阅的响应变更
        /// </summary>
        private void OnCurrentUseChange()
        {            
            // Nothing happens when there is no current user or no worker is stored for that user.
            if (Global.CurrentUser != null)
            {
                if (workers.ContainsKey(Global.CurrentUser.UserId))
                {
                    PopBackendWorkerToFront(Global.CurrentUser.UserId);
                }
            }
        }

        /// <summary>
        /// Resolves the event aggregator through the service locator and subscribes each handler
        /// only if it is not already subscribed. Calling this more than once therefore adds no
        /// duplicate handlers.
        /// </summary>
        internal void RegisterEventSubscribe()
        {
            IEventAggregator eventAggregator =
                CommonServiceLocator.ServiceLocator.Current.GetService(typeof(IEventAggregator)) as IEventAggregator;
            if (!eventAggregator.GetEvent<CurrentUseChangeEvent>().Contains(OnCurrentUseChange))
            {
                eventAggregator.GetEvent<CurrentUseChangeEvent>().Subscribe(OnCurrentUseChange);
            }
            if (!eventAggregator.GetEvent<BackGroundWorkerPostEvent>().Contains(OnStartBackGroundWorker))
            {
                eventAggregator.GetEvent<BackGroundWorkerPostEvent>().Subscribe(OnStartBackGroundWorker);
            }
        }


        /// <summary>
        /// Without an ID, returns true if any stored worker is Running. With an ID, returns true
        /// only if that user's worker exists and is Running. A worker that has been brought to the
        /// front was removed, so it is not counted.
        /// </summary>
        public bool IsExistRunningWorker(long? userId = null)
        {
            if (userId == null)
            {
                return workers.Values.Any(worker => worker.State == WorkerState.Running);
            }
            else
            {
                return workers.ContainsKey(userId.Value) && workers[userId.Value].State == WorkerState.Running;
            }
        }

        /// <summary>
        /// A null or empty list gives false. A stored worker in any state counts, not just a
        /// Running one.
        /// </summary>
        public bool IsExistBackGroundWorker(IEnumerable<long> userIds)
        {
            return userIds != null && userIds.Any(uid => workers.ContainsKey(uid));
        }

        /// <summary>
        /// Awaits each running worker's Cancel in turn, so the cancellations run one after another
        /// rather than in parallel.
        /// </summary>
        public async Task CancelAllRunningWorker()
        {
            foreach (var worker in workers.Values)
            {
                if (worker.State == WorkerState.Running)
                {
                    await worker.Cancel();
                }
            }
        }

        /// <summary>
        /// A null filter matches every worker, so calling with no arguments returns the total
        /// stored. For example, passing a type with a null state counts that type in any state.
        /// </summary>
        public int GetBackGroundWorkerCount(BackGroundWorkerType? type = null, WorkerState? state = null)
        {
            return workers.Values.Count(b => (type == null || b.WorkerType == type.Value)
                                            && (state == null || b.State == state.Value));
        }

        /// <summary>
        /// Returns null when the user has no stored worker.
        /// </summary>
        public IBackGroundWorker GetTargertWorker(long userId)
        {
            if (!workers.ContainsKey(userId))
            {
                return null;
            }
            return workers[userId];
        }
    }

    /// <summary>
    /// Adds an AdvisorId string to ResultData.
    /// </summary>
    public class CustomerLoginResultData:Services.ResultData
    {
        public string AdvisorId { get; set; }
    }


}
