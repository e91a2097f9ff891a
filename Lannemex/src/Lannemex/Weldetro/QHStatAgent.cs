/*
 * Builds and runs an event statistics agent. Builder.Build wires a LiteDB-backed DatabaseStore,
 * header and property managers, a LogUploader, an optional crash handler and an optional daily
 * activity tracker, then starts initialisation on a background task. Public calls return at once
 * and queue work that first blocks in EnsureSdkInit until initialisation ends, rethrowing its
 * failure if there was one. Header and property updates reset a manual-reset event while they run,
 * and event recording waits on both events before reading headers and properties. Each record
 * merges the current headers, base properties and event pairs, and is then stored; event names
 * listed in Config trigger an immediate upload.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;
using System.Threading;
using System.Threading.Tasks;
using System.Web;
using LiteDB;
using Newtonsoft.Json;


namespace Lannemex.Weldetro
{
    public class QHStatAgent
    {
        private static Lazy<string> _lazySdkVersion = new Lazy<string>(() => string.Format("cssdk_{0}",Assembly.GetCallingAssembly().GetName().Version));

        /// <summary>
        /// Collects headers, base properties and switches for one agent. Build sets _freeze, after
        /// which every setter that checks it rejects further changes.
        /// </summary>
        public class Builder
        {
            private readonly Config _config;

            /// <summary>
            /// Set by an empty or null SetBaseProperties call and never reset. Once it is set,
            /// Build passes null to the properties manager even if a later call added pairs.
            /// </summary>
            private bool _clearProperties;

            private string _databasePassword;

            /// <summary>
            /// Starts with the app key under "k". The setters add "ch", "tag", "vn" and "tag1" to
            /// "tag10", and Build adds "$persisent" for a memory database.
            /// </summary>
            private readonly IDictionary<string, object> _initHeaders = new Dictionary<string, object>();

            private readonly IDictionary<string, object> _initProperties = new Dictionary<string, object>();

            private bool _memoryDatabase;

            private bool _disableCrashHandler;

            private bool _disableAppActiveTrack;

            private bool _freeze;

            /// <summary>
            /// A per-builder field, so building twice from one builder subscribes the handler once,
            /// while separate builders each subscribe their own.
            /// </summary>
            private volatile bool _taskHandlerRegistered;

            internal Builder(string appkey)
            {
                _config = new Config();
                // The app key travels as header "k", and Build also reads it back to name the
                // database file.
                _initHeaders["k"] = appkey;
            }


            /// <summary>
            ///  set channel. default is DEFAULT_CHANNEL .
            /// </summary>
            /// <param name="channel"></param>
            /// <returns></returns>
            public Builder SetChannel(string channel)
            {
                LoggerUtils.Log.DebugFormat("call Builder.SetChannel:{0}", channel);
                Throw.If(() => _freeze, "builder freezed.");
                _initHeaders["ch"] = channel;
                return this;
            }

            /// <summary>
            ///   set base properties.
            /// </summary>
            /// <param name="pairs"></param>
            /// <returns></returns>
            public Builder SetBaseProperties(IDictionary<string, object> pairs)
            {
                LoggerUtils.Log.DebugFormat("call Builder.SetBaseProperties:{0}", pairs.WrapToString());
                Throw.If(() => _freeze, "builder freezed.");
                // A null or empty dictionary means "clear the stored base properties" rather than
                // "add nothing".
                if (pairs == null || pairs.Count == 0)
                {
                    _clearProperties = true;
                }
                else
                {
                    foreach (var item in pairs)
                    {
                        // Keys starting with "$" or "_" are checked with Throw.If, because the
                        // agent writes its own keys and event names with those prefixes, such as
                        // "$acc" and "_AppActiveTrack".
                        Throw.If(()=>item.Key.StartsWith("$") || item.Key.StartsWith("_"), "error item key:" + item.Key);
                        _initProperties[item.Key] = item.Value;
                    }
                }

                return this;
            }

            /// <summary>
            /// set user tag.
            /// </summary>
            /// <param name="tag"></param>
            /// <returns></returns>
            public Builder SetTag(string tag)
            {
                LoggerUtils.Log.DebugFormat("call Builder.SetTags:{0}", tag);
                Throw.If(() => _freeze, "builder freezed.");
                _initHeaders["tag"] = tag;
                return this;
            }

            /// <summary>
            /// set user version name. default is same as assembly version.
            /// </summary>
            /// <param name="version"></param>
            /// <returns></returns>
            public Builder SetVersion(string version)
            {
                LoggerUtils.Log.DebugFormat("call Builder.SetVersion:{0}", version);
                Throw.If(() => _freeze, "builder freezed.");
                _initHeaders["vn"] = version;
                return this;
            }

            /// <summary>
            /// disable crash handler.
            /// </summary>
            /// <returns></returns>
            public Builder DisableCrashHandler()
            {
                LoggerUtils.Log.Debug("call Builder.DisableCrashHandler");
                Throw.If(() => _freeze, "builder freezed.");
                _disableCrashHandler = true;
                return this;
            }

            /// <summary>
            /// disable app active track.
            /// </summary>
            /// <returns></returns>
            public Builder DisableAppActiveTrack()
            {
                LoggerUtils.Log.Debug("call Builder.DisableAppActiveTrack");
                Throw.If(() => _freeze, "builder freezed.");
                _disableAppActiveTrack = true;
                return this;
            }

            /// <summary>
            /// set extend tag with index 1-10. tags are difference with header tag . these extend tags
            /// are included in headers of event.
            /// </summary>
            /// <param name="tagIndex"></param>
            /// <param name="tag"></param>
            /// <returns></returns>
            public Builder SetTag(TagIndex tagIndex, object tag)
            {
                LoggerUtils.Log.DebugFormat("call Builder.SetTag:{0},{1}", tagIndex, tag);
                Throw.If(() => _freeze, "builder freezed.");
                var key = GetTagKey(tagIndex);
                _initHeaders[key] = tag;
                return this;
            }

            /// <summary>
            /// set upload interval. interval param must greater then 1 second.
            /// </summary>
            /// <param name="interval"></param>
            /// <returns></returns>
            public Builder SetUploadInterval(TimeSpan interval)
            {
                LoggerUtils.Log.DebugFormat("call Builder.SetUploadInterval:{0}", interval);
                Throw.If(() => _freeze, "builder freezed.");
                // The check is "less than one second", so exactly 1 s is accepted and 500 ms is
                // rejected.
                Throw.If(() => interval < TimeSpan.FromSeconds(1), "interval must greater then 1s");
                _config.UploadTimerPeriod = interval;
                return this;
            }

            /// <summary>
            /// add event names. logs of these events will be uploaded immediately.
            /// </summary>
            /// <param name="eventNames"></param>
            /// <returns></returns>
            public Builder SetImmediatelyUploadEvents(params string[] eventNames)
            {
                // Unlike the other setters this one has no freeze check. _config is the same
                // object the built agent reads in _OnEvent, so names added after Build still cause
                // immediate uploads.
                foreach (var eventName in eventNames)
                {
                    _config.ImmediatelyUploadEventNames.Add(eventName);
                }

                return this;
            }

            /// <summary>
            /// set log server to upload logs.
            /// </summary>
            /// <param name="logServer"></param>
            /// <returns></returns>
            public Builder SetLogServer(string logServer)
            {
                LoggerUtils.Log.DebugFormat("call Builder.SetLogServer:{0}", logServer);
                Throw.If(() => _freeze, "builder freezed.");
                Throw.IfNullOrEmpty(logServer, "logServer");
                var uriBuilder = new UriBuilder(logServer);
                // Only the path is replaced: a server path of "/api/" becomes
                // "/api/pstat/plog.php", and a bare host with path "/" becomes "/pstat/plog.php".
                var path = uriBuilder.Path.TrimEnd('/') + "/pstat/plog.php";
                uriBuilder.Path = path;
                _config.LogServerAddress = uriBuilder.ToString();
                return this;
            }

            /// <summary>
            /// set password to encrypt litedb.
            /// </summary>
            /// <param name="password"></param>
            /// <returns></returns>
            public Builder SetDatabasePassword(string password)
            {
                LoggerUtils.Log.Debug("call Builder.SetDatabasePassword");
                Throw.If(() => _freeze, "builder freezed.");
                // Used only for the file database; Build ignores it when UsingMemoryDatabase was
                // called.
                _databasePassword = password;
                return this;
            }

            /// <summary>
            /// use in memory database.
            /// </summary>
            /// <returns></returns>
            public Builder UsingMemoryDatabase()
            {
                LoggerUtils.Log.Debug("call Builder.UsingMemoryDatabase");
                Throw.If(() => _freeze, "builder freezed.");
                _memoryDatabase = true;
                return this;
            }

            public QHStatAgent Build()
            {
                LoggerUtils.Log.Debug("call Builder.Build");
                // Freezing comes first, so setters called on this builder during or after Build
                // are rejected.
                _freeze = true;

                // This changes LiteDB's process-wide mapper, not just this agent's database.
                BsonMapper.Global.EmptyStringToNull = false;
                if (!_taskHandlerRegistered)
                {
                    _taskHandlerRegistered = true;
                    TaskScheduler.UnobservedTaskException += TaskScheduler_UnobservedTaskException;
                }

                // The event starts unsignalled and the init task sets it in finally. EnsureSdkInit
                // callers therefore block until initialisation has either finished or failed.
                var initEvent = new LocalNameEventWaitHandle("initEvent", false, EventResetMode.ManualReset);

                // The database file name includes the key: app key "abc" gives "db_abc.litedb" in
                // the working directory.
                var appkey = _initHeaders["k"] as string;

                //default channel
                if (!_initHeaders.ContainsKey("ch"))
                {
                    _initHeaders["ch"] = "DEFAULT_CHANNEL";
                    LoggerUtils.Log.InfoFormat("use default channel:{0}", _initHeaders["ch"]);
                }

                //default vn
                if (!_initHeaders.ContainsKey("vn"))
                {
                    Assembly entryAssembly = null;
                    try
                    {
                        // GetEntryAssembly can return null, for example when the process was
                        // started from unmanaged code; the finally block then falls back to this
                        // assembly.
                        entryAssembly = Assembly.GetEntryAssembly();
                    }
                    finally
                    {
                        if (entryAssembly == null)
                        {
                            entryAssembly = Assembly.GetExecutingAssembly();
                            LoggerUtils.Log.WarnFormat("no entry assembly found.use executing assembly:{0}", entryAssembly);
                        }
                    }
                   
                    // The default "vn" is the ProductVersion of the assembly file chosen above.
                    var versionInfo = FileVersionInfo.GetVersionInfo(entryAssembly.Location);
                    _initHeaders["vn"] = versionInfo.ProductVersion;
                    LoggerUtils.Log.InfoFormat("use default version:{0}", _initHeaders["vn"]);
                }

                DatabaseStore databaseStore;
                if (_memoryDatabase)
                {
                    // This header marks records from a non-persistent store.
                    _initHeaders["$persisent"] = false;
                    databaseStore = new DatabaseStore();
                }
                else
                {
                    databaseStore = new DatabaseStore("db_" + appkey + ".litedb", _databasePassword);
                }
               
                var headerManager = new HeaderManager(databaseStore);
                var propertiesManager = new PropertiesManager(databaseStore);
                var logUploader = new LogUploader(_config, databaseStore);

                // The agent gets the still-unsignalled initEvent, so every queued call waits for
                // the task below.
                var agent = new QHStatAgent(initEvent, _config, headerManager, propertiesManager, databaseStore, logUploader);

                //register crash handler
                if (!_disableCrashHandler)
                {
                    // Subscribes to AppDomain.UnhandledException before initialisation starts, so
                    // crashes during init are also reported once init completes.
                    var crashHandler = new CrashHandler(agent);
                    crashHandler.Register();

                    agent._crashHandler = crashHandler;
                }

                //app activie track
                if (!_disableAppActiveTrack)
                {
                    // This instance and the "_AppActiveTrack" upload rule are set up at once, but
                    // the init task replaces the instance; only the replacement has OnInit called.
                    var appActiveTrack = new AppActiveTrack(agent, databaseStore);
                    _config.ImmediatelyUploadEventNames.Add("_AppActiveTrack");

                    agent._appActiveTrack = appActiveTrack;
                }

                //do initialize
                Task.Run(() =>
                {
                    try
                    {
                        initEvent.Reset();
                        // The store must be ready before the managers, because they and the
                        // tracker read and write through it.
                        databaseStore.Init();
                        headerManager.Init(_initHeaders);
                        // Passing null asks the properties manager to clear what was stored;
                        // otherwise the builder's pairs are applied.
                        propertiesManager.OnInit(_clearProperties ? null : _initProperties);
                        logUploader.OnInit();
                        if (!_disableAppActiveTrack)
                        {
                            var appActiveTrack = new AppActiveTrack(agent, databaseStore);
                            agent._appActiveTrack = appActiveTrack;
                            appActiveTrack.OnInit();//logged in store.
                        }
                      
                        LoggerUtils.Log.DebugFormat("weldetro sdk for appkey:{0} ready.version:{1},m2:{2}", appkey, SdkVersion, headerManager.Headers.Headers["m2"]);
                    }
                    catch (Exception e)
                    {
                        // Recorded before rethrowing so EnsureSdkInit callers see the failure even
                        // before the continuation runs.
                        agent._initException = e;
                        throw;
                    }
                    finally
                    {
                        // Signalling in finally releases all waiters whether init succeeded or
                        // failed; the handle is then closed.
                        initEvent.Set();
                        initEvent.SafeWaitHandle.Close();
                    }
                }).ContinueWith(t =>
                {
                    // Runs only when the init task faulted. The finally block has normally closed
                    // the handle already, so this block only covers the case where it did not.
                    if (!initEvent.SafeWaitHandle.IsClosed)
                    {
                        initEvent.Set();
                        initEvent.SafeWaitHandle.Close();
                    }

                    // Replaces the raw exception stored in the catch with the task's
                    // AggregateException, which is what EnsureSdkInit rethrows from then on.
                    agent._initException = t.Exception;
                    LoggerUtils.Log.Error("sdk init error.", t.Exception);
                }, TaskContinuationOptions.NotOnRanToCompletion | TaskContinuationOptions.NotOnCanceled |
                   TaskContinuationOptions.ExecuteSynchronously);
               


                // Queues an upload that waits for initialisation, so records left from a previous
                // run can be sent right after start.
                agent.UploadNow();
                return agent;
            }

            /// <summary>
            /// Marks an unobserved task exception as observed only when its Source equals this
            /// type's namespace string. All others are left to the default handling.
            /// </summary>
            private void TaskScheduler_UnobservedTaskException(object sender,
                UnobservedTaskExceptionEventArgs e)
            {
                //observe exceptions raised by this sdk.
                if (e.Exception.Source == GetType().Namespace)
                {
                    LoggerUtils.Log.ErrorFormat("unhandle exeception:{0} observed.", e.Exception);
                    e.SetObserved();
                }
            }

            /// <summary>
            /// Writes the provider's bytes only when the file is missing. An existing file is kept
            /// and its size logged, and any failure is logged rather than thrown.
            /// </summary>
            private static void OptCreateContent(string name,  Func<byte[]> contentProvider)
            {
                if (!File.Exists(name))
                {
                    try
                    {
                        var content = contentProvider.Invoke();
                        File.WriteAllBytes(name, contentProvider.Invoke());
                        LoggerUtils.Log.InfoFormat("created content file:{0} ,size:{1}", name, content.Length);
                    }
                    catch (Exception e)
                    {
                        LoggerUtils.Log.Error("unable create file:" + name, e);
                    }
                }
                else
                {
                    LoggerUtils.Log.DebugFormat("found exists content file:{0}, size:{1}", name, new FileInfo(name).Length);
                }
            }
        }

        private readonly Config _config;
        private readonly EventWaitHandle _initEvent;
        private readonly EventWaitHandle _headerEvent;
        private readonly EventWaitHandle _propertiesEvent;
        /// <summary>
        /// Set by the init task or its continuation; a non-null value makes every EnsureSdkInit
        /// call throw it.
        /// </summary>
        private Exception _initException;
        private readonly HeaderManager _headerManager;
        private readonly PropertiesManager _propertiesManager;
        private readonly DatabaseStore _databaseStore;
        private readonly LogUploader _logUploader;
        /// <summary>
        /// These two are not readonly because Builder assigns them after construction.
        /// </summary>
        private CrashHandler _crashHandler;
        private AppActiveTrack _appActiveTrack;


        private QHStatAgent(EventWaitHandle initEvent, Config config,  HeaderManager headerManager,
            PropertiesManager propertiesManager, DatabaseStore databaseStore, LogUploader logUploader)
        {
            _config = config;
            _initEvent = initEvent;
            // Both events start signalled, so event recording only blocks while an update is
            // actually running.
            _headerEvent = new LocalNameEventWaitHandle("headerEvent", true, EventResetMode.ManualReset);
            _propertiesEvent = new LocalNameEventWaitHandle("headerEvent",true, EventResetMode.ManualReset);
            _propertiesManager = propertiesManager;
            _headerManager = headerManager;
            _databaseStore = databaseStore;
            _logUploader = logUploader;
        }

        /// <summary>
        /// Reports the first unhandled exception in the AppDomain as a crash error event.
        /// </summary>
        private class CrashHandler
        {
            private readonly QHStatAgent _agent;

            private volatile bool _isCalled;
            public CrashHandler(QHStatAgent agent)
            {
                _agent = agent;
            }

            public void Register()
            {
                AppDomain.CurrentDomain.UnhandledException += CurrentDomain_UnhandledException;
            }

            private void CurrentDomain_UnhandledException(object sender, UnhandledExceptionEventArgs e)
            {
                var exception = e.ExceptionObject as Exception;
                if (exception != null)
                {
                    // Unhandled exceptions are wrapped in FirstChanceExceptionEventArgs so that a
                    // single method handles the reporting.
                    CurrentDomain_FirstChanceException(sender, new FirstChanceExceptionEventArgs(exception));
                }
            }

            private void CurrentDomain_FirstChanceException(object sender,
                FirstChanceExceptionEventArgs e)
            {
                // Called only for unhandled exceptions. Only the first one seen in the process is
                // reported; all later ones return here.
                if (_isCalled)
                {
                    return;
                }

                _isCalled = true;
                LoggerUtils.Log.InfoFormat("crash watched.args:{0}", e);
                try
                {
                    // Exceptions whose Source equals this namespace are only logged, not recorded
                    // as events.
                    if (e.Exception.Source != GetType().Namespace)
                    {
                        // The handler blocks until _OnError's task completes, so the record is
                        // stored before the unhandled-exception handler returns. Any failure is
                        // caught below and logged.
                        _agent._OnError(e.Exception, true).Wait();
                    }
                    else
                    {
                        LoggerUtils.Log.Info("skip sdk error.",e.Exception);
                    }
                  
                }
                catch (Exception exception)
                {
                    LoggerUtils.Log.ErrorFormat("error log crash:{0}", exception);
                }

            }
        }

        /// <summary>
        /// Header updates run in the background and follow the same pattern as SetBaseProperties,
        /// guarded by _headerEvent instead of _propertiesEvent.
        /// </summary>
        private void _SetHeaders(IDictionary<string, object> headers)
        {
            IDictionary<string, object> copiedHeaders = null;
            if (headers != null)
            {
                // Copied at call time, so the caller can change its dictionary afterwards without
                // affecting the queued update.
                copiedHeaders = new Dictionary<string, object>(headers);
            }
           
            Task.Run(() =>
            {
                // The code waits for init before taking the lock, so a long initialisation does
                // not hold the lock.
                EnsureSdkInit();
                lock (_headerEvent)
                {
                    // While the event is reset, _OnEvent tasks block before reading headers. The
                    // lock keeps concurrent updates from interleaving their Reset and Set calls.
                    _headerEvent.Reset();
                    try
                    {
                        EnsureSdkInit();
                        _headerManager.Update(copiedHeaders);
                    }
                    finally
                    {
                        // Set in finally so a failed update does not block event recording
                        // forever.
                        _headerEvent.Set();
                    }
                }
            }).LogExeception();
        }

        /// <summary>
        /// Builds a "$class_error" event whose stack trace is URL-encoded and whose "crash" flag
        /// separates crash reports from OnError calls.
        /// </summary>
        internal Task _OnError(Exception error,bool crash)
        {
            var stacktrace = error.StackTrace;
            // An exception that was never thrown has no stack trace, so the assembly-qualified
            // type name is sent instead.
            if (string.IsNullOrEmpty(stacktrace))
            {
                LoggerUtils.Log.WarnFormat("error:{0} StrackTrace property is null or empty.", error);
                stacktrace = error.GetType().AssemblyQualifiedName;
            }

            var pairs = new Dictionary<string, object>
            {
                ["stacktrace"] = HttpUtility.UrlEncode(stacktrace),
                ["crash"] = crash
            };
           
            return _OnEvent("$class_error", pairs);
        }

        /// <summary>
        /// Returns the continuation task. If the recording task fails, that continuation is
        /// cancelled, so the returned task ends cancelled rather than faulted.
        /// </summary>
        internal Task _OnEvent(string eventName, IDictionary<string, object> properties)
        {
            IDictionary<string, object> pairs = null;
            if (properties != null)
            {
                pairs = new Dictionary<string, object>(properties);
            }

            // The timestamp is captured now, not when the background task runs, so events queued
            // during a slow initialisation keep their call time.
            var now = DateTime.Now;

            return Task.Run(() =>
            {
                EnsureSdkInit();
                // Properties are waited for first, then headers, so a record does not read either
                // while an update is in progress at the time of the check.
                _propertiesEvent.WaitOneDebugger();
                _headerEvent.WaitOneDebugger();
                AddLog(eventName, pairs,now);
            }).ContinueWith(async t =>
            {
                // The upload runs only after the record has been stored, and only for names in
                // Config's immediate list.
                if (_config.ImmediatelyUploadEventNames.Contains(eventName))
                {
                    LoggerUtils.Log.DebugFormat("eventName:{0} will upload immediately.", eventName);
                    await _logUploader.UploadNow(true);
                }
            }, TaskContinuationOptions.OnlyOnRanToCompletion);
        }

        /// <summary>
        /// Blocks until the init task has signalled, then rethrows its failure, if any, on every
        /// call.
        /// </summary>
        private void EnsureSdkInit()
        {
            _initEvent.WaitOneDebugger();
            if (_initException != null)
            {
                throw _initException;
            }
        }

        private void AddLog(string eventName, IDictionary<string, object> properties,DateTime time)
        {
            if (properties == null)
            {
                properties = new Dictionary<string, object>();
            }
           
            var record = new LogRecord
            {
                EventName = eventName
            };

            var headers = _headerManager.Headers;
            record.Headers = headers.Headers;
            record.HeaderHash = headers.Hash;
            record.RecordTime = time;
            IDictionary<string, object> baseProperties = _propertiesManager.Properties;
            // Base properties are copied before merging, so event pairs never change the
            // properties manager's own dictionary.
            record.Properties = new Dictionary<string, object>(baseProperties);
            record.Properties.Merge(properties);

            _databaseStore.AddRecord(record);
            LoggerUtils.Log.DebugFormat("record:{0} added to store.",record.WrapToString());
        }

       
        /// <summary>
        /// Enable sdk log through log4net.
        /// </summary>
        public static void EnableLog()
        {
            // Until this is called, the SDK logs through whatever LoggerUtils.Log already holds.
            LoggerUtils.Log = log4net.LogManager.GetLogger("weldetro");
        }
        /// <summary>
        /// Record a Event.
        /// </summary>
        /// <param name="eventName">Name of the event.should not start with $</param>
        /// <param name="label">optional. label of the event.</param>
        /// <param name="acc">Used for sum.Default 1 </param>
        /// <param name="pairs">Extra properties.</param>
        public void OnEvent(string eventName, string label = null, int acc = 1, IDictionary<string, object> pairs = null)
        {
            LoggerUtils.Log.DebugFormat("call OnEvent:{0},{1},{2},{3}", eventName, label, acc, pairs.WrapToString());
            // User event names may not start with "$" or "_", which are kept for the SDK's own
            // events such as "$class_error" and "_AppActiveTrack".
            Throw.If(()=>eventName.StartsWith("$") || eventName.StartsWith("_"), "error eventName:" + eventName);
            if (pairs == null)
            {
                pairs = new Dictionary<string, object>();
            }

            foreach (var item in pairs)
            {
                Throw.If(()=>item.Key.StartsWith("$") || item.Key.StartsWith("_"), "error item key:" + item.Key);
            }

            // These keys are written into the caller's dictionary itself when one was passed in;
            // validation ran before this, so the reserved prefixes pass.
            pairs["$acc"] = acc;
            pairs["$label"] = label;

            
            _OnEvent(eventName, pairs).LogExeception();

        }

        /// <summary>
        /// Record a error.
        /// </summary>
        /// <param name="error">The exception object.</param>
        public void OnError(Exception error)
        {
            LoggerUtils.Log.DebugFormat("call OnError:{0}", error);
            // Not a crash, so the event carries crash = false.
            _OnError(error,false).LogExeception();
        }

        /// <summary>
        /// Force upload pending logs immediately.
        /// </summary>
        public void UploadNow()
        {
            LoggerUtils.Log.Debug("call UploadNow");
            // Runs after initialisation; an init failure ends up in the task that LogExeception
            // handles instead of reaching the caller.
            Task.Run(async () =>
            {
                EnsureSdkInit();
                await _logUploader.UploadNow(true);
            }).LogExeception();
        }

        /// <summary>
        /// Set Base properties of events. If pairs is null or count is 0, properties will be clear.
        /// </summary>
        /// <param name="pairs"></param>
        public void SetBaseProperties(IDictionary<string, object> pairs)
        {
            LoggerUtils.Log.DebugFormat("call SetBaseProperties:{0}", pairs.WrapToString());
            // Keys are validated synchronously on the caller's thread, and only then is the
            // dictionary copied for the background update.
            IDictionary<string, object> copiedPairs = null;
            if (pairs != null)
            {
                foreach (var item in pairs)
                {
                    Throw.If(()=>item.Key.StartsWith("$") || item.Key.StartsWith("_"), "error item key:" + item.Key);
                }
                copiedPairs = new Dictionary<string, object>(pairs);
            }

            Task.Run(() =>
            {
                EnsureSdkInit();
                lock (_propertiesEvent)
                {
                    _propertiesEvent.Reset();
                    try
                    {
                        EnsureSdkInit();
                        // A null copiedPairs, from a null argument, goes to Update as null, which
                        // clears the properties as the summary describes.
                        _propertiesManager.Update(copiedPairs);
                    }
                    finally
                    {
                        _propertiesEvent.Set();
                    }
                }
            }).LogExeception();
        }

        /// <summary>
        /// Set Current User Id.Uploaded logs will contains uid of this param.
        /// </summary>
        /// <param name="userId"></param>
        public void SetUserId(string userId)
        {
            LoggerUtils.Log.DebugFormat("call SetUserId:{0}", userId);
            // The user id travels as header "u" on every record added after the update completes.
            var headers = new Dictionary<string, object>
            {
                ["u"] = userId
            };
            _SetHeaders(headers);

        }

        /// <summary>
        /// Set Current User tag.Uploaded logs will contains tags of this param.
        /// </summary>
        public void SetTag(string tag)
        {
            LoggerUtils.Log.DebugFormat("call SetTags:{0}", tag);
            var headers = new Dictionary<string, object>
            {
                ["tag"] = tag,
            };
            _SetHeaders(headers);
        }

        /// <summary>
        /// Maps Tag1 to Tag10 onto the header keys "tag1" to "tag10", used by both SetTag(TagIndex,
        /// ...) overloads.
        /// </summary>
        private static string GetTagKey(TagIndex index)
        {
            var key = "";
            switch (index)
            {
                case TagIndex.Tag1:
                    key = "tag1";
                    break;
                case TagIndex.Tag2:
                    key = "tag2";
                    break;
                case TagIndex.Tag3:
                    key = "tag3";
                    break;
                case TagIndex.Tag4:
                    key = "tag4";
                    break;
                case TagIndex.Tag5:
                    key = "tag5";
                    break;
                case TagIndex.Tag6:
                    key = "tag6";
                    break;
                case TagIndex.Tag7:
                    key = "tag7";
                    break;
                case TagIndex.Tag8:
                    key = "tag8";
                    break;
                case TagIndex.Tag9:
                    key = "tag9";
                    break;
                case TagIndex.Tag10:
                    key = "tag10";
                    break;
            }

            return key;
        }

        /// <summary>
        /// Set Current Event TAG. These tags are different from header tag. TAGs are included in headers of events.
        /// </summary>
        /// <param name="index"></param>
        /// <param name="tag"></param>
        public void SetTag(TagIndex index, string tag)
        {
            LoggerUtils.Log.DebugFormat("call SetTag:{0},{1}", index, tag);
            var headers = new Dictionary<string, object>
            {
                [GetTagKey(index)] = tag,
            };

            _SetHeaders(headers);
        }


        /// <summary>
        /// Sdk version
        /// </summary>
        public static string SdkVersion => _lazySdkVersion.Value;

        /// <summary>
        /// Construct A new builder with appkey.
        /// </summary>
        /// <param name="appkey"></param>
        /// <returns></returns>
        public static Builder NewBuilder(string appkey)
        {
            LoggerUtils.Log.DebugFormat("call NewBuilder:{0}",appkey);
            // An empty or null app key is rejected here, before any Builder exists.
            Throw.IfNullOrEmpty(appkey, "appkey");
            return new Builder(appkey);
            
        }
    }
}
