/*
 * Defines two small bindable models. TagShowModel shows a tag by name with a width that notifies
 * on change. Reminder is either relative to a start time, with a localized label built from its
 * offset, or absolute at a given date and time, labelled by a date formatter. Each notifies only
 * when a notifying property actually changes; TagName, Name, IsRelative and RelativeTimeSpan are
 * plain properties without notification.
 */
using System;
using System.ComponentModel;
using System.Windows;
using GalaSoft.MvvmLight.Messaging;
using Pelrovel.im;
using GalaSoft.MvvmLight.Command;

namespace Pelrovel.im.ViewModel
{
    /// <summary>
    /// 标签展示的类
    /// </summary>
    public class TagShowModel:INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;
        public string TagName
        {
            get;
            set;
        }
        private double _tagWidth;
        public double TagWidth   //TagWidth为标签textbox展开后的宽度
        {
            set
            {
                if (_tagWidth != value)
                {
                    _tagWidth = value;
                    if (PropertyChanged != null)
                        PropertyChanged(this, new PropertyChangedEventArgs("TagWidth"));
                }
            }
            get
            {
                return _tagWidth;
            }
        }
    }

    public class Reminder : INotifyPropertyChanged 
    {
        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Shared raise helper for IsChecked and DateTime; it does nothing when no handler is
        /// attached.
        /// </summary>
        private void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }

        // Properties
        private bool _isChecked;
        public bool IsChecked 
        {
            get 
            {
                return _isChecked;
            }
            set 
            {
                if (_isChecked != value) 
                {
                    _isChecked = value;
                    this.OnPropertyChanged("IsChecked");
                }
            }
        }

        private DateTime _dateTime;
        public DateTime DateTime
        {
            get
            {
                return _dateTime;
            }
            set
            {
                if (_dateTime != value)
                {
                    _dateTime = value;
                    this.OnPropertyChanged("DateTime");
                }
            }
        }
        public TimeSpan RelativeTimeSpan
        {
            get;
            set;
        }
        public string Name
        {
            get;
            set;
        }

        public bool IsRelative
        {
            get;
            set;
        }

        // Methods
        public static Reminder CreateRelativeReminder(TimeSpan ts) 
        {
            Reminder r = new Reminder { IsRelative = true };
            // Picks the label by size, checking smaller units first. Counts pass through
            // Convert.ToInt32, which rounds to the nearest whole number with ties to even.
            // Examples: 30 minutes gives ReminderMinutes with 30, and exactly 60 minutes gives
            // ReminderHour. 90 minutes is 1.5 hours and shows 2, while 150 minutes is 2.5 and also
            // shows 2. 36 hours is 1.5 days and shows 2 with ReminderDays.
            if (ts.TotalMinutes == 0) 
            {
                r.Name = String.Format(App.Message("ReminderAtStartTime"));
            }
            else if (ts.TotalMinutes < 60)
            {
                // A negative span also lands here, since its minutes are below 60.
                r.Name = String.Format(App.Message("ReminderMinutes"), Convert.ToInt32(ts.TotalMinutes));
            }
            else if (ts.TotalHours == 1)
            {
                r.Name = String.Format(App.Message("ReminderHour"), Convert.ToInt32(ts.TotalHours));
            }
            else if (ts.TotalHours < 24)
            {
                r.Name = String.Format(App.Message("ReminderHours"), Convert.ToInt32(ts.TotalHours));
            }
            else if (ts.TotalDays == 1)
            {
                r.Name = String.Format(App.Message("ReminderDay"), Convert.ToInt32(ts.TotalDays));
            }
            else 
            {
                r.Name = String.Format(App.Message("ReminderDays"), Convert.ToInt32(ts.TotalDays));
            }
            r.RelativeTimeSpan = ts;
            return r;
        }
        public static Reminder CreateAbsoluteReminder(DateTime dt)
        {
            // IsRelative stays false and RelativeTimeSpan stays zero, which separates this kind
            // from the relative one.
            return new Reminder { DateTime = dt, Name = Application.DateHelper.DateTimeFormater.ToDateTimeString(dt) };
        }
    }
}
