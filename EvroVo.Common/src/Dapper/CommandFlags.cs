using System;
using System.Reflection.Emit;
using System.Security;

namespace Dapper
{
    [Flags]
    public enum CommandFlags
    {
        /// <summary>
        /// No option specified
        /// </summary>
        None = 0,
        /// <summary>
        /// Provide hints about command buffering
        /// </summary>
        Buffered = 1 << 0,
        /// <summary>
        /// These are bit flags, so the options can be combined, for example Buffered | NoCache
        /// equals 5.
        /// </summary>
        Pipelined = 1 << 1,
        NoCache = 1 << 2,
    }
}
