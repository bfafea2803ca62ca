/*
 * Defines a templated reminder-settings control whose state lives entirely in dependency
 * properties: two lists of times of day, one for daily plan reminders and one for daily review
 * reminders, plus three on/off switches for plan, review and weekend reminders. The control has no
 * logic of its own, so its template binds to these properties and writes back through them. A
 * separate internal item pairs a time with its display text and raises change notifications, with
 * event accessors that use a compare-and-swap loop so handlers added or removed from several
 * threads at once are never lost.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using GalaSoft.MvvmLight.Command;

namespace Ralvinia.Resources.Controls
{
    public class RemindScheduler : ContentControl
    {
        public RemindScheduler()
        {
            // Points WPF at the style keyed by this type, so the look comes from the theme
            // dictionary rather than the inherited ContentControl style.
            DefaultStyleKey = typeof(RemindScheduler);
        }

        public ObservableCollection<TimeSpan> DailyPlanReminderProperty
        {
            get { return (ObservableCollection<TimeSpan>)GetValue(DailyPlanReminderPropertyProperty); }
            set { SetValue(DailyPlanReminderPropertyProperty, value); }
        }
        /// <summary>
        /// The metadata default is null, so no list is shared between instances, and a control
        /// shows no plan times until a collection is bound or assigned. Because the type is
        /// ObservableCollection, adding or removing times inside it notifies bound views without
        /// replacing the property value.
        /// </summary>
        public static readonly DependencyProperty DailyPlanReminderPropertyProperty =
            DependencyProperty.Register("DailyPlanReminderProperty", typeof(ObservableCollection<TimeSpan>),
            typeof(RemindScheduler), new PropertyMetadata(null));

        public ObservableCollection<TimeSpan> DailyReviewReminderProperty
        {
            get { return (ObservableCollection<TimeSpan>)GetValue(DailyReviewReminderPropertyProperty); }
            set { SetValue(DailyReviewReminderPropertyProperty, value); }
        }
        public static readonly DependencyProperty DailyReviewReminderPropertyProperty =
            DependencyProperty.Register("DailyReviewReminderProperty", typeof(ObservableCollection<TimeSpan>),
            typeof(RemindScheduler), new PropertyMetadata(null));


        public bool IsPlanRemind
        {
            get { return (bool)GetValue(IsPlanRemindProperty); }
            set { SetValue(IsPlanRemindProperty, value); }
        }
        /// <summary>
        /// All three switches start as true, so every reminder kind is on until a binding or setter
        /// turns it off.
        /// </summary>
        public static readonly DependencyProperty IsPlanRemindProperty =
            DependencyProperty.Register("IsPlanRemind", typeof(bool), typeof(RemindScheduler),
            new UIPropertyMetadata(true));

        public bool IsReviewRemind
        {
            get { return (bool)GetValue(IsReviewRemindProperty); }
            set { SetValue(IsReviewRemindProperty, value); }
        }
        public static readonly DependencyProperty IsReviewRemindProperty =
            DependencyProperty.Register("IsReviewRemind", typeof(bool), typeof(RemindScheduler),
            new UIPropertyMetadata(true));

        public bool IsWeekendRemind
        {
            get { return (bool)GetValue(IsWeekendRemindProperty); }
            set { SetValue(IsWeekendRemindProperty, value); }
        }
        public static readonly DependencyProperty IsWeekendRemindProperty =
            DependencyProperty.Register("IsWeekendRemind", typeof(bool), typeof(RemindScheduler),
            new UIPropertyMetadata(true));


        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
        }
    }

    /// <summary>
    /// Holds one time of day with its display text, and each setter raises PropertyChanged after
    /// storing its value, even when the new value equals the old one.
    /// </summary>
    internal class TimeSpanItem : System.ComponentModel.INotifyPropertyChanged
    {
        private System.ComponentModel.PropertyChangedEventHandler PropertyChangedEventHandler;

        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged
        {
            add
            {
                // Reads the current delegate, builds a combined one, and publishes it only if the
                // field still holds what was read. If another thread swapped the field in between,
                // CompareExchange returns the newer delegate and the loop retries with it.
                System.ComponentModel.PropertyChangedEventHandler handler = this.PropertyChangedEventHandler;
                System.ComponentModel.PropertyChangedEventHandler handler2;
                do
                {
                    handler2 = handler;
                    System.ComponentModel.PropertyChangedEventHandler value2 = (System.ComponentModel.PropertyChangedEventHandler)System.Delegate.Combine(handler2, value);
                    handler = System.Threading.Interlocked.CompareExchange<System.ComponentModel.PropertyChangedEventHandler>(ref this.PropertyChangedEventHandler, value2, handler2);
                }
                while ((object)handler != (object)handler2);
            }
            remove
            {
                System.ComponentModel.PropertyChangedEventHandler handler = this.PropertyChangedEventHandler;
                System.ComponentModel.PropertyChangedEventHandler handler2;
                do
                {
                    handler2 = handler;
                    // Same retry loop as add, using Delegate.Remove instead; removing a handler
                    // that was never added leaves the list unchanged.
                    System.ComponentModel.PropertyChangedEventHandler value2 = (System.ComponentModel.PropertyChangedEventHandler)System.Delegate.Remove(handler2, value);
                    handler = System.Threading.Interlocked.CompareExchange<System.ComponentModel.PropertyChangedEventHandler>(ref this.PropertyChangedEventHandler, value2, handler2);
                }
                while ((object)handler != (object)handler2);
            }
        }


        /// <summary>
        /// 执行的时间
        /// </summary>
        public TimeSpan Time
        {
            get { return _time; }
            set
            {
                _time = value;
                OnPropertyChanged("Time");
            }
        }

        /// <summary>
        /// 时间的代表
        /// </summary>
        public string Presentation
        {
            get { return _presentation; }
            set
            {
                _presentation = value;
                OnPropertyChanged("Presentation");
            }
        }

        private TimeSpan _time;
        private string _presentation;

        private void OnPropertyChanged(string name)
        {
            // Copies the field to a local first, so a concurrent remove that empties the list
            // between the null check and the call cannot leave a null delegate to invoke.
            var handler = this.PropertyChangedEventHandler;
            if (handler != null)
            {
                handler(this, new System.ComponentModel.PropertyChangedEventArgs(name));
            }
        }

    }
}
