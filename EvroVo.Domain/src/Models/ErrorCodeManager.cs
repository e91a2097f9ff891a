/*
 * Keeps one shared map from error code IDs to client-facing descriptions, filled from the
 * service's error code list. Start creates a timer that calls UpdateErrorCodeMap at once and then
 * every hour. Each refresh does nothing unless the response's Errno is zero; it then copies every
 * entry with a non-empty ClientDescription into the map while holding the static lock. Entries are
 * added or overwritten but never removed.
 */
using EvroVo.Domain.Models.Dto;
using EvroVo.Domain.Services;
using System.Collections.Generic;
using System.Threading;

namespace EvroVo.Domain.Models
{
    public class ErrorCodeManager
    {
        private static object lockObj = new object();
        private static ErrorCodeManager _Current = new ErrorCodeManager();
        public static ErrorCodeManager Current => _Current;
        private Timer timer;
        private IDianjingService Service;
        public Dictionary<int, string> _errorCodeDescriptionsMap = new Dictionary<int, string>();
        private ErrorCodeManager()
        {
            Service = ServiceFactory.GetService<IDianjingService>();
        }

        public void Start()
        {
            // A due time of 0 runs the first refresh immediately; the period 3600 * 1000 ms is one
            // hour.
            timer = new Timer(UpdateErrorCodeMap, null, 0, 3600 * 1000);
        }

        public void UpdateErrorCodeMap(object state = null)
        {
            var result = Service.GetErrorCodeList();
            if (result.Errno == 0)
            {
                lock (lockObj)
                {
                    var data = result.Data;
                    if (data.List.Count > 0)
                    {
                        foreach (var item in data.List)
                        {
                            if (!string.IsNullOrEmpty(item.ClientDescription))
                            {
                                // Indexer assignment replaces a repeated ID's text instead of
                                // throwing as Add would.
                                _errorCodeDescriptionsMap[item.ID] = item.ClientDescription;
                            }
                        }
                    }
                }
            }
        }
    }
}
