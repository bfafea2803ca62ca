/*
 * This ObservableCollection raises its change notifications on the SynchronizationContext captured
 * when it was built. Changes made on other threads are reported on that context's thread. Each
 * notification is posted, not sent, so listeners run later.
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
            // Post returns at once, and the base raise runs afterwards on the captured context
            // with the same event args.
            _synchronizationContext.Post(RaiseCollectionChanged, e);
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
