using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Threading;

namespace EvroVo.Common.Utils
{
    /// <summary>
    /// The list is changed on the calling thread; only the change notifications are sent to the
    /// captured context.
    /// </summary>
    public class AsyncObservableCollection<T> : ObservableCollection<T>
    {

        

        /// <summary>
        /// Captured once at construction, so create the collection on the thread that owns the
        /// bound views.
        /// </summary>
        private SynchronizationContext _synchronizationContext = SynchronizationContext.Current;



        public AsyncObservableCollection()
        {

        }



        public AsyncObservableCollection(IEnumerable<T> list) : base(list)
        {

        }



        /// <summary>
        /// Send blocks the caller until the handlers finish on the owning thread, so a blocked
        /// owning thread stalls every change made from another thread.
        /// </summary>
        protected override void OnCollectionChanged(NotifyCollectionChangedEventArgs e)
        {

            // Compares context instances, not thread identities.
            if (SynchronizationContext.Current == _synchronizationContext)
            {

                // Execute the CollectionChanged event on the current thread
                RaiseCollectionChanged(e);

            }
            else
            {

                // Raises the CollectionChanged event on the creator thread
                _synchronizationContext.Send(RaiseCollectionChanged, e);

            }

        }



        private void RaiseCollectionChanged(object param)
        {

            // We are in the creator thread, call the base implementation directly
            base.OnCollectionChanged((NotifyCollectionChangedEventArgs)param);

        }



        /// <summary>
        /// Count and indexer notifications go through the same path as collection changes.
        /// </summary>
        protected override void OnPropertyChanged(System.ComponentModel.PropertyChangedEventArgs e)
        {

            if (SynchronizationContext.Current == _synchronizationContext)
            {

                // Execute the PropertyChanged event on the current thread
                RaisePropertyChanged(e);

            }
            else
            {

                // Raises the PropertyChanged event on the creator thread
                _synchronizationContext.Send(RaisePropertyChanged, e);

            }

        }



        private void RaisePropertyChanged(object param)
        {

            // We are in the creator thread, call the base implementation directly
            base.OnPropertyChanged((System.ComponentModel.PropertyChangedEventArgs)param);

        }

    }
}
