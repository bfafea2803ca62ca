/*
 * This ObservableCollection raises its change notifications on the SynchronizationContext captured
 * when it was built. Changes made on other threads are reported on that context's thread. Collection
 * change notifications are sent, not posted, so listeners run before the change returns; property
 * notifications are posted, so listeners run later.
 */
using System.Collections.Generic;
using System.Threading;
using System.Collections.Specialized;
using System.Collections.ObjectModel;
using System.ComponentModel;

namespace Pelrovel.im.Utility
{
    public class AsyncObservableCollection<T> : ObservableCollection<T>
    {
        /// <summary>
        /// The context is captured from the thread that constructs the collection.
        /// </summary>
        SynchronizationContext _synchronizationContext = SynchronizationContext.Current;

        public AsyncObservableCollection()
        {
        }

        public AsyncObservableCollection(IEnumerable<T> list)
            : base(list)
        {
        }

        protected override void OnCollectionChanged(NotifyCollectionChangedEventArgs e)
        {
            // On the captured context the base raise runs at once; from other threads Send waits
            // until the base raise has run on the captured context with the same event args.
            if (SynchronizationContext.Current == _synchronizationContext)
                RaiseCollectionChanged(e);
            else
                _synchronizationContext.Send(RaiseCollectionChanged, e);
        }

        private void RaiseCollectionChanged(object param)
        {
            base.OnCollectionChanged((NotifyCollectionChangedEventArgs)param);
        }

        protected override void OnPropertyChanged(PropertyChangedEventArgs e)
        {
            _synchronizationContext.Post(RaisePropertyChanged, e);
        }

        private void RaisePropertyChanged(object param)
        {
            base.OnPropertyChanged((PropertyChangedEventArgs)param);
        }
    }
}
