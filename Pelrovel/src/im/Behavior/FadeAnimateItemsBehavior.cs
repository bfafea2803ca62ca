/*
 * On load, every list item's opacity is set to zero, then a dispatcher timer fades the items in
 * one at a time, one per Tick interval, using Animation. When ItemsSource raises collection-change
 * events, items added later also get the animation. The subscription is kept in two fields so it
 * can be removed before resubscribing and when the behavior detaches.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interactivity;
using System.Windows.Media.Animation;

namespace Pelrovel.im.Behavior
{
    class FadeAnimateItemsBehavior : Behavior<ListBox>
    {
        public DoubleAnimation Animation { get; set; }
        public TimeSpan Tick { get; set; }

        private System.Collections.Specialized.INotifyCollectionChanged subscribedItems;
        private System.Collections.Specialized.NotifyCollectionChangedEventHandler collectionChangedHandler;

        protected override void OnAttached()
        {
            base.OnAttached();
            this.AssociatedObject.Loaded += new RoutedEventHandler(AssociatedObject_Loaded);
        }

        protected override void OnDetaching()
        {
            if (subscribedItems != null)
                subscribedItems.CollectionChanged -= collectionChangedHandler;
            subscribedItems = null;
            base.OnDetaching();
        }

        void AssociatedObject_Loaded(object sender, RoutedEventArgs e)
        {
            // Without an ItemsSource, the Items entries themselves are cast to ListBoxItem; with
            // one, the generated containers are looked up by index.
            var itemsSource = (AssociatedObject.ItemsSource == null) 
                ? AssociatedObject.Items.Cast<ListBoxItem>() 
                : ItemsSource();
            
            foreach (ListBoxItem item in itemsSource)
                if (item != null)
                    item.Opacity = 0;

            // The timer closure captures this enumerator, so each tick animates the current item
            // and then advances. For example, with three items and a Tick of 100 ms, the fades
            // start near 100, 200 and 300 ms, and the timer then stops.
            var enumerator = itemsSource.GetEnumerator();
            if (enumerator.MoveNext())
            {
                var timer = new System.Windows.Threading.DispatcherTimer() { Interval = this.Tick };
                timer.Tick += (s, timerE) =>
                {
                    var item = enumerator.Current as ListBoxItem;
                    // Indexes with no generated container yield null; they are skipped both here
                    // and in the zeroing loop.
                    if (item != null)
                        item.BeginAnimation(UIElement.OpacityProperty, this.Animation);
                    if (!enumerator.MoveNext()) timer.Stop();
                };
                timer.Start();
            }
        }

        private IEnumerable<ListBoxItem> ItemsSource ()
        {
            var items = AssociatedObject.ItemsSource;
            // An earlier subscription is dropped first, so a repeated Loaded does not attach a
            // second handler.
            if (subscribedItems != null)
                subscribedItems.CollectionChanged -= collectionChangedHandler;
            subscribedItems = null;
 
            if (items is System.Collections.Specialized.INotifyCollectionChanged) {
                var observableItems = items as System.Collections.Specialized.INotifyCollectionChanged;
 
                collectionChangedHandler = (s, cce) => {
                    if (cce.Action == System.Collections.Specialized.NotifyCollectionChangedAction.Add) {
                        // Only the first entry of NewItems is animated, and nothing happens if its
                        // container is not yet generated.
                        var listBoxItem = this.AssociatedObject.ItemContainerGenerator.ContainerFromItem (cce.NewItems [0]) as ListBoxItem;
 
                        if (listBoxItem != null)
                            listBoxItem.BeginAnimation (ListBoxItem.OpacityProperty, Animation);
                    }
                };
                observableItems.CollectionChanged += collectionChangedHandler;
                subscribedItems = observableItems;
            }
            // The containers are collected eagerly into an array with one slot per item index.
            var listItems = new ListBoxItem[AssociatedObject.Items.Count];
            for (int i = 0; i < listItems.Length; i++) {
                listItems [i] = AssociatedObject.ItemContainerGenerator.ContainerFromIndex (i) as ListBoxItem;
            }
            return listItems;
        }
    }
}
