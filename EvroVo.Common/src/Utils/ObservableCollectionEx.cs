using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;

namespace EvroVo.Common.Utils
{
    /// <summary>
    /// An ObservableCollection that inserts and removes ranges with one notification, and whose
    /// notifications can be held back (DelayNotifications) until Dispose sends one reset for all
    /// the changes made meanwhile.
    /// </summary>
    public class ObservableCollectionEx<T> : ObservableCollection<T>, IDisposable
    {
        private int delayCount;
        private bool changedWhileDelayed;

        public ObservableCollectionEx()
        {
        }

        public ObservableCollectionEx(IEnumerable<T> collection)
            : base(collection)
        {
        }

        /// <summary>
        /// Holds back the notifications; returns this collection, whose Dispose sends them.
        /// </summary>
        public ObservableCollectionEx<T> DelayNotifications()
        {
            delayCount++;
            return this;
        }

        /// <summary>
        /// Ends one DelayNotifications; after the last one, a single reset reports every change made meanwhile.
        /// </summary>
        public void Dispose()
        {
            if (delayCount == 0 || --delayCount > 0 || !changedWhileDelayed)
            {
                return;
            }
            changedWhileDelayed = false;
            RaiseReset();
        }

        public void InsertRange(int index, IEnumerable<T> items)
        {
            CheckReentrancy();
            foreach (var item in items)
            {
                Items.Insert(index++, item);
            }
            RaiseReset();
        }

        public void RemoveRange(int index, int count)
        {
            CheckReentrancy();
            for (var i = 0; i < count; i++)
            {
                Items.RemoveAt(index);
            }
            RaiseReset();
        }

        private void RaiseReset()
        {
            OnPropertyChanged(new PropertyChangedEventArgs("Count"));
            OnPropertyChanged(new PropertyChangedEventArgs("Item[]"));
            OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
        }

        protected override void OnCollectionChanged(NotifyCollectionChangedEventArgs e)
        {
            if (delayCount > 0)
            {
                changedWhileDelayed = true;
                return;
            }
            base.OnCollectionChanged(e);
        }

        protected override void OnPropertyChanged(PropertyChangedEventArgs e)
        {
            if (delayCount > 0)
            {
                return;
            }
            base.OnPropertyChanged(e);
        }
    }
}
