/*
 * An EventWaitHandle with a label used only by ToString, which prints it with the type name and
 * hash code, e.g. "initEvent(LocalNameEventWaitHandle,<hash>)".
 */
using System.Threading;

namespace Lannemex.Weldetro
{
    class LocalNameEventWaitHandle : EventWaitHandle
    {
        private readonly string _localName;

        public LocalNameEventWaitHandle(string localName,bool initialState, EventResetMode mode) : base(initialState, mode)
        {
            _localName = localName;
        }

        public override string ToString()
        {
            return string.Format("{0}({1},{2})", _localName, GetType().Name, GetHashCode());
        }
    }
}
