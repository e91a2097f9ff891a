using System;
using System.Collections.Generic;

namespace Lannemex.Weldetro
{
    /// <summary>
    /// One recorded event waiting in the "logs" collection. Id is given by the store on insert.
    /// </summary>
    class LogRecord
    {
        public int Id { get; set; }

        public string EventName { get; set; }

        public IDictionary<string, object> Headers { get; set; }

        public string HeaderHash { get; set; }

        public DateTime RecordTime { get; set; }

        public IDictionary<string, object> Properties { get; set; }
    }
}
