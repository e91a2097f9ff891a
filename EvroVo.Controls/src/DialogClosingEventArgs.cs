/*
 * Routed event arguments pass a closing dialog's DialogSession and an optional parameter to
 * handlers. A handler can call Cancel to set IsCancelled. All three constructors reject a null
 * session, so Session and the Content shortcut can be read without a null check.
 */
namespace EvroVo.Controls
{
    using System;
    using System.Windows;

    public class DialogClosingEventArgs : RoutedEventArgs
    {
        public DialogClosingEventArgs(DialogSession session, object parameter)
        {
            if (session == null)
            {
                throw new ArgumentNullException("session");
            }
            Session = session;
            Parameter = parameter;
        }

        public DialogClosingEventArgs(DialogSession session, object parameter, RoutedEvent routedEvent)
            : base(routedEvent)
        {
            if (session == null)
            {
                throw new ArgumentNullException("session");
            }
            Session = session;
            Parameter = parameter;
        }

        public DialogClosingEventArgs(DialogSession session, object parameter, RoutedEvent routedEvent, object source)
            : base(routedEvent, source)
        {
            if (session == null)
            {
                throw new ArgumentNullException("session");
            }
            Session = session;
            Parameter = parameter;
        }

        /// <summary>
        /// This only sets the flag, and nothing here resets it. Once one handler cancels,
        /// IsCancelled stays true for every later handler of the same args.
        /// </summary>
        public void Cancel()
        {
            IsCancelled = true;
        }

        public bool IsCancelled { get; private set; }
        public object Parameter { get; }
        public DialogSession Session { get; }

        [Obsolete("Prefer Session.Content")]
        public object Content
        {
            // Reads through to Session.Content on each access, so it reflects the session's
            // current content.
            get { return Session.Content; }
        }
    }
}
