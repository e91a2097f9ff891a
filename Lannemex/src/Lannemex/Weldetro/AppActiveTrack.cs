/*
 * Sends at most one "_AppActiveTrack" event per calendar day through the agent, and keeps the time
 * of the last one in the settings store. OnInit runs a check at once with manual set to true, then
 * every 60 seconds through PeriodicTaskFactory. Each check sends the event only when the stored
 * time falls on a different year or day of year from now. The ManualResetEventSlim works as a busy
 * flag, so a check that finds another one running returns instead of queuing.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace Lannemex.Weldetro
{
    internal class AppActiveTrack
    {
        /// <summary>
        /// Holds the result of the PeriodicTaskFactory.Start(...).LogExeception() chain; it is
        /// stored and never read here.
        /// </summary>
        private object _trackTimer;
        private readonly QHStatAgent _agent;
        private readonly DatabaseStore _databaseStore;
        /// <summary>
        /// Starts set, meaning idle; TrackNow clears it while a check runs.
        /// </summary>
        private readonly ManualResetEventSlim _trackingEvent = new ManualResetEventSlim(true);
        public AppActiveTrack(QHStatAgent agent, DatabaseStore databaseStore)
        {
            _agent = agent;
            _databaseStore = databaseStore;
        }

        public void OnInit()
        {
            _trackTimer = PeriodicTaskFactory.Start(async () =>
            {
                try
                {
                
                    await TrackNow(false);
                }
                catch (Exception e)
                {
                    LoggerUtils.Log.Error("Track app active error", e);
                }
            }, (int)TimeSpan.FromSeconds(60).TotalMilliseconds).LogExeception();
            // The first check runs right away instead of after the first 60 000 ms period.
            Task.Run(() => TrackNow(true)).LogExeception();
        }

        private async Task TrackNow(bool manual)
        {
            // A cleared event means a check is in progress, so this call returns rather than
            // waiting.
            if (!_trackingEvent.IsSet || PeriodicTaskFactory.CurrentCancalToken.IsCancellationRequested)
            {
                LoggerUtils.Log.Info("a activing tracker is running.cancaled.");
                return;
            }

            try
            {
                _trackingEvent.Wait(PeriodicTaskFactory.CurrentCancalToken);
                _trackingEvent.Reset();
                LoggerUtils.Log.Debug("start app active track.");
                // With nothing stored the default is DateTime.MinValue, whose year 1 never matches
                // now, so the first check always sends.
                var dateTime = _databaseStore.GetSettingsValue("lastAppActiveTrack", DateTime.MinValue);
                // The check compares calendar days, not elapsed time. A track on day 365 followed
                // by a check on day 1 of the next year differs in year, so the event is sent. Two
                // checks on the same day only log.
                if (DateTime.Now.Year != dateTime.Year || DateTime.Now.DayOfYear != dateTime.DayOfYear)
                {
                    var pairs = new Dictionary<string, object>
                    {
                        ["manual"] = manual
                    };
                    await _agent._OnEvent("_AppActiveTrack", pairs);
                    // Written only after the awaited send finishes without throwing, so a failed
                    // send keeps the old time and a later check tries again.
                    _databaseStore.SetSettingsValue("lastAppActiveTrack", DateTime.Now);
                    LoggerUtils.Log.InfoFormat("today app active tracked.manual:{0}", manual);
                }
                else
                {
                    LoggerUtils.Log.DebugFormat("no need to track app active.last track time:{0}", dateTime);
                }
            }
            finally
            {
                _trackingEvent.Set();
            }
           
        }
    }
}
