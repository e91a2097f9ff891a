/*
 * Holds app-wide static state for a WPF client: the signed-in account, a cache of active accounts
 * keyed by user id, a Unity container, and settings kept in per-user isolated storage and the exe
 * config. A one-minute dispatcher timer started in the static constructor marks accounts whose
 * login is older than nine hours as ReadyLogin. Auth, IsLogin and Login read that status, and Auth
 * and Login open the login modal on the UI dispatcher. Setting CurrentUser copies session fields
 * from the matching ActiveUsers entry, so that entry must exist first, for example through
 * UpdateActiveUser. System config is stored as Base64 text of UTF-8 XML encrypted by
 * XmlEncryptHelper.
 */
using CommonServiceLocator;
using Unity;
using Newtonsoft.Json;
using EvroVo.Common.Utils;
using EvroVo.Domain.Events;
using EvroVo.Domain.Models;
using Prism.Events;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Configuration;
using System.IO;
using System.IO.IsolatedStorage;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Threading;
using System.Xml;
using System.Xml.Serialization;

namespace EvroVo.Domain.Models {
    public class Global {
        /// <summary>
        /// Name of the file in the per-user, per-assembly isolated store that GetSystemConfig,
        /// SaveSystemConfig and DeleteSystemConfig all share.
        /// </summary>
        public readonly static string SystemConfigFileName = "config.data";

        /// <summary>
        /// WPF binds to static properties through an event with this exact name and signature, so
        /// renaming it stops bindings to CurrentUser and UserName from refreshing.
        /// </summary>
        public static event PropertyChangedEventHandler StaticPropertyChanged;

        private static void NotifyStaticPropertyChanged(string propertyName) {
            // The delegate is copied to a local first so a handler removed between the null check
            // and the call cannot cause a NullReferenceException; the sender is null because the
            // properties are static.
            var handler = StaticPropertyChanged;
            if (handler != null) {
                handler(null, new PropertyChangedEventArgs(propertyName));
            }
        }

        private static IEventAggregator _EventAggregator = null;
        /// <summary>
        /// Resolved from the service locator on first read and cached; if the lookup yields null,
        /// the field stays null and the next read tries again.
        /// </summary>
        public static IEventAggregator EventAggregator => _EventAggregator ?? (_EventAggregator = ServiceLocator.Current.GetService(typeof(IEventAggregator)) as IEventAggregator);

        private static Account currentUser = null;
        /// <summary>
        /// Name of the signed-in account, raised with CurrentUser.
        /// </summary>
        public static string UserName => CurrentUser?.UserName;

        public static Account CurrentUser {
            get => currentUser;
            set {
                // Reference comparison: assigning the same instance does nothing and raises
                // nothing, while a different object with the same UserId still runs the whole
                // block.
                if (currentUser != value) {
                    currentUser = value;
                    // When the new account already has an ActiveUsers entry, its session and login
                    // fields are copied onto the new object, so a switched-to account keeps its
                    // token and login time; profile fields such as Budget are not copied.
                    // Assigning null skips this but still raises the notifications below.
                    if (currentUser != null && ActiveUsers.ContainsKey(currentUser.UserId)) {
                        var activeUser = ActiveUsers[currentUser.UserId];
                        currentUser.Q = activeUser.Q;
                        currentUser.T = activeUser.T;
                        currentUser.Token = activeUser.Token;
                        currentUser.LoginSource = activeUser.LoginSource;
                        currentUser.SaltCode = activeUser.SaltCode;
                        currentUser.CRMID = activeUser.CRMID;
                        currentUser.CrmRoleId = activeUser.CrmRoleId;
                        currentUser.YestodayConsume = activeUser.YestodayConsume;
                        currentUser.LoginStatus = activeUser.LoginStatus;
                        currentUser.LoginTime = activeUser.LoginTime;
                        currentUser.UserType = activeUser.UserType;
                        currentUser.IndustryTagsAccess = activeUser.IndustryTagsAccess;
                    }
                    // Both names are raised because UserName is derived from CurrentUser and has
                    // no setter of its own.
                    NotifyStaticPropertyChanged(nameof(CurrentUser));
                    NotifyStaticPropertyChanged(nameof(UserName));
                    // The aggregator is looked up here instead of through the cached
                    // EventAggregator property. The event is published after the static
                    // notifications, so subscribers already see the new CurrentUser.
                    var eventAggregator = ServiceLocator.Current.GetService(typeof(IEventAggregator)) as IEventAggregator;
                    eventAggregator.GetEvent<CurrentUseChangeEvent>().Publish();
                }
            }
        }

        /// <summary>
        /// 账户有效期，默认是9个小时
        /// </summary>
        private static int accountExpirePeriod = 9 * 60 * 60;

        /// <summary>
        /// Created on the thread that first touches Global, so its ticks run on that thread's
        /// dispatcher.
        /// </summary>
        private static DispatcherTimer timer;

        /// <summary>
        /// Scheduler for the synchronization context that was current when the static constructor
        /// ran; tasks queued on it run on that thread.
        /// </summary>
        public static TaskScheduler UITaskScheduler;

        /// <summary>
        /// 保存的是目前活跃的用户，这样方便切换用户
        /// 通过ID去保存的
        /// </summary>
        public static Dictionary<long, Account> ActiveUsers = new Dictionary<long, Account>();

        public static UnityContainer Container = new UnityContainer();

        static Global() {
            // FromCurrentSynchronizationContext throws InvalidOperationException when the current
            // thread has no synchronization context, so Global must first be used on a thread that
            // has one, normally the WPF UI thread.
            UITaskScheduler = TaskScheduler.FromCurrentSynchronizationContext();
            timer = new DispatcherTimer();
            // 60000 ms gives one expiry check per minute, so an account can stay LoginSuccess up
            // to about a minute past the nine-hour limit until the next tick.
            timer.Interval = new TimeSpan(0, 0, 0, 0, 60000);
            timer.Tick += new EventHandler(DetectAccountvValidPeriod);
            timer.Start();
        }


        /// <summary>
        /// Expired keys are collected first and removed after the loop, because removing from a
        /// Dictionary while enumerating it throws InvalidOperationException.
        /// </summary>
        private static void DetectAccountvValidPeriod(object sender, EventArgs e) {
            var actives = new List<long>();
            foreach (var item in ActiveUsers) {
                if (item.Value != null) {
                    var user = item.Value;
                    var tNow = DateTime.Now;
                    var tLogin = user.LoginTime;
                    var ts = (tNow - tLogin);
                    // Example: LoginTime 08:00 and a tick at 17:00:30 give 32430 s, above the
                    // 32400 s limit, so the account is set to ReadyLogin and dropped from
                    // ActiveUsers. Null entries are neither checked nor removed.
                    if (ts.TotalSeconds > accountExpirePeriod) {
                        user.LoginStatus = LoginState.ReadyLogin;
                        actives.Add(item.Key);
                    }
                }
            }
            foreach (var key in actives) {
                ActiveUsers.Remove(key);
            }
            // CurrentUser is checked separately because it may not be in ActiveUsers, or may be a
            // different object from the entry just expired; it is only marked ReadyLogin, never
            // cleared.
            if (CurrentUser != null) {
                if (CurrentUser.LoginStatus == LoginState.LoginSuccess) {
                    var tNow = DateTime.Now;
                    var tLogin = CurrentUser.LoginTime;
                    var ts = (tNow - tLogin);
                    if (ts.TotalSeconds > accountExpirePeriod) {
                        CurrentUser.LoginStatus = LoginState.ReadyLogin;
                    }
                }
            }
        }

        /// <summary>
        /// Returns true at once for a LoginSuccess account with less than accountExpirePeriod
        /// seconds since LoginTime. Otherwise it opens the login modal and returns whether
        /// CurrentUser is LoginSuccess afterwards; that second check ignores LoginTime.
        /// </summary>
        public static bool Auth() {
            if (CurrentUser != null) {
                if (CurrentUser.LoginStatus == LoginState.LoginSuccess) {
                    var tNow = DateTime.Now;
                    var tLogin = CurrentUser.LoginTime;
                    var ts = (tNow - tLogin);
                    if (ts.TotalSeconds < accountExpirePeriod) {
                        return true;
                    }
                }
            }

            // Dispatcher.Invoke blocks the caller until the delegate finishes, so the result below
            // reflects whatever the login window left in CurrentUser; the current UserId, or null
            // when no one is signed in, is passed to the window.
            Application.Current.Dispatcher.Invoke(() => {
                ModalInteractManager.Instance.ShowModalWindow(ModalInteractType.Login, CurrentUser?.UserId);
            });
            return (CurrentUser != null && CurrentUser.LoginStatus == Models.LoginState.LoginSuccess);
        }

        /// <summary>
        /// Reads the status only; expiry shows here only after a timer tick has moved the account
        /// to ReadyLogin.
        /// </summary>
        public static bool IsLogin() {
            return (CurrentUser != null && CurrentUser.LoginStatus == Models.LoginState.LoginSuccess);
        }

        /// <summary>
        /// Unlike Auth, this always opens the login modal, even when the current account is already
        /// signed in.
        /// </summary>
        public static bool Login() {
            Application.Current.Dispatcher.Invoke(() => {
                ModalInteractManager.Instance.ShowModalWindow(ModalInteractType.Login, CurrentUser?.UserId);
            });
            return (CurrentUser != null && CurrentUser.LoginStatus == Models.LoginState.LoginSuccess);
        }

        public static string GetVersion() {
            // Version of the assembly containing Global, not of the entry executable.
            return Assembly.GetExecutingAssembly().GetName().Version.ToString();
        }

        /// <summary>
        /// Never returns null: a missing file, or any failure while decoding, decrypting or
        /// deserializing, yields a new default SystemConfig. Exceptions from opening the isolated
        /// store itself are outside the try and propagate.
        /// </summary>
        public static SystemConfig GetSystemConfig() {
            SystemConfig config = null;
            using (IsolatedStorageFile userStore = IsolatedStorageFile.GetStore(IsolatedStorageScope.User | IsolatedStorageScope.Assembly, null, null)) {
                if (userStore.FileExists(SystemConfigFileName)) {
                    try {
                        using (var stream = userStore.OpenFile(SystemConfigFileName, FileMode.Open)) {
                            // XmlResolver null keeps the document from resolving external
                            // resources such as DTDs while loading.
                            XmlDocument xmlDoc = new XmlDocument { PreserveWhitespace = true, XmlResolver = null };
                            using (StreamReader reader = new StreamReader(stream)) {
                                // The stored file holds one Base64 string whose bytes are UTF-8
                                // XML, the reverse of the last steps in SaveSystemConfig.
                                byte[] base64Bytes = Convert.FromBase64String(reader.ReadToEnd());
                                string xmlStr = Encoding.UTF8.GetString(base64Bytes);
                                xmlDoc.LoadXml(xmlStr);
                            }
                            // Decrypts the document in place; it is then written to a memory
                            // stream and rewound so XmlSerializer reads it from the start.
                            XmlEncryptHelper.DecryptEntireXml(xmlDoc);

                            using (var ms = new MemoryStream()) {
                                xmlDoc.Save(ms);
                                ms.Position = 0;
                                config = new XmlSerializer(typeof(SystemConfig)).Deserialize(ms) as SystemConfig;
                            }
                        }
                    }
                    catch (Exception) {
                        config = new SystemConfig();
                    }
                }
            }
            if (config == null) {
                config = new SystemConfig();
            }
            return config;
        }

        /// <summary>
        /// Returns false for a null config or when any step throws; true only after the Base64 text
        /// has been written.
        /// </summary>
        public static bool SaveSystemConfig(SystemConfig config) {
            bool saved = false;
            if (config != null) {
                try {
                    using (IsolatedStorageFile userStore = IsolatedStorageFile.GetStore(IsolatedStorageScope.User | IsolatedStorageScope.Assembly, null, null)) {
                        // FileMode.Create replaces any existing file, so the previous content is
                        // discarded as soon as the file opens.
                        using (var stream = userStore.OpenFile(SystemConfigFileName, FileMode.Create)) {
                            using (var ms = new MemoryStream()) {
                                var xmlSerializer = new XmlSerializer(typeof(SystemConfig));
                                xmlSerializer.Serialize(ms, config);
                                // Rewind so XmlDocument.Load reads the serialized XML from the
                                // beginning.
                                ms.Position = 0;

                                XmlDocument xmlDoc = new XmlDocument { PreserveWhitespace = true };
                                xmlDoc.Load(ms);
                                // Encrypts the document in place before it is turned back into
                                // text.
                                XmlEncryptHelper.EncryptEntireXml(xmlDoc);
                                string xml;
                                using (var sw = new StringWriter()) {
                                    using (var xw = XmlWriter.Create(sw)) {
                                        xmlDoc.WriteTo(xw);
                                        // Flush pushes the writer's buffered output into the
                                        // StringWriter before its text is read.
                                        xw.Flush();
                                        xml = sw.GetStringBuilder().ToString();
                                    }
                                }
                                var xmlstreambytes = Encoding.UTF8.GetBytes(xml);
                                // Stored as Base64 of the UTF-8 bytes, which GetSystemConfig
                                // reverses step for step.
                                var base64String = Convert.ToBase64String(xmlstreambytes);

                                using (StreamWriter writer = new StreamWriter(stream)) {
                                    writer.Write(base64String);
                                }
                            }
                            saved = true;
                        }
                    }
                }
                catch (Exception) {
                    saved = false;
                }
            }
            return saved;
        }

        /// <summary>
        /// Removes the stored config if present and ignores any error, so afterwards
        /// GetSystemConfig returns defaults unless the delete failed.
        /// </summary>
        public static void DeleteSystemConfig() {
            try {
                using (IsolatedStorageFile userStore = IsolatedStorageFile.GetStore(IsolatedStorageScope.User | IsolatedStorageScope.Assembly, null, null)) {
                    if (userStore.FileExists(SystemConfigFileName)) {
                        userStore.DeleteFile(SystemConfigFileName);
                    }
                }
            }
            catch (Exception) {
            }
        }

        /// <summary>
        /// 创意精选关键词自动替换准则
        /// </summary>
        private static Tuple<RepeatKeywordMathType, RepeatKeywordByWhere> _repeatKeywordConfig = null;
        /// <summary>
        /// Read lazily from the entry executable's appSettings and then cached. A missing or
        /// non-integer value becomes 0 and any integer is cast without a range check:
        /// config_repeatkeyword_mathtype = "2" gives (RepeatKeywordMathType)2, and an absent
        /// bywhere key gives (RepeatKeywordByWhere)0.
        /// </summary>
        public static Tuple<RepeatKeywordMathType, RepeatKeywordByWhere> RepeatKeywordConfig {
            get {
                if (_repeatKeywordConfig == null) {
                    var con = ConfigurationManager.OpenExeConfiguration(Assembly.GetEntryAssembly().Location);
                    var settings = con.AppSettings;
                    int num = 0;
                    var mathType = (RepeatKeywordMathType)(int.TryParse(settings.Settings["config_repeatkeyword_mathtype"]?.Value, out num) ? num : 0);
                    num = 0;
                    var byWhere = (RepeatKeywordByWhere)(int.TryParse(settings.Settings["config_repeatkeyword_bywhere"]?.Value, out num) ? num : 0);
                    _repeatKeywordConfig = new Tuple<RepeatKeywordMathType, RepeatKeywordByWhere>(mathType, byWhere);
                }
                return _repeatKeywordConfig;
            }
            // A non-null value writes both items as integers through CommonHelper.SaveAppSettings
            // before caching. Assigning null writes nothing and clears the cache, so the next read
            // reloads from the config file.
            set {
                if (value != null) {
                    var config = ConfigurationManager.OpenExeConfiguration(Assembly.GetEntryAssembly().Location);
                    var vals = new Dictionary<string, string>();
                    vals.Add("config_repeatkeyword_mathtype", ((int)value.Item1).ToString());
                    vals.Add("config_repeatkeyword_bywhere", ((int)value.Item2).ToString());
                    CommonHelper.SaveAppSettings(config, vals);
                }
                _repeatKeywordConfig = value;
            }
        }

        /// <summary>
        /// Adds or replaces the entry for the account's UserId; a null argument throws
        /// NullReferenceException. It does not change CurrentUser, whose setter copies from this
        /// dictionary only when a different account is assigned.
        /// </summary>
        public static void UpdateActiveUser(Account activeAccount) {
            ActiveUsers[activeAccount.UserId] = activeAccount;
        }
    }

    /// <summary>
    /// Result of a login attempt; Accounts starts as an empty list, so callers can enumerate it
    /// without a null check unless it is reassigned.
    /// </summary>
    public class LoginResult {
        public LoginState LoginStatus;
        public AccountType LoginAccountType;
        public OptUserType UserType;
        public string AdvisorId;
        public List<Account> Accounts = new List<Account>();
    }
}
