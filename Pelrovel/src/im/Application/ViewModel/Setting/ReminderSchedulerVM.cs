/*
 * Loads and saves the user's daily planning and review reminder times as seven comma-separated
 * "HH:mm" entries each, plus the on/off switches for plan, review and weekend reminders. Init
 * reads the cached user record through the private getters. These fill missing entries from the
 * default strings, parse them into the two TimeSpan collections, and then the flags are copied.
 * Save formats the collections back into comma-joined strings on the cached user, persists it
 * through Service.UpdateUser and then asks the cache to reset its daily reminder times.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Text;
using GalaSoft.MvvmLight;
using Pelrovel.Business;
using Pelrovel.DataAccess;
using Pelrovel.im.Application.Messages.InboxMessages;
using System.Windows.Controls;
using System.Windows;
using GalaSoft.MvvmLight.Command;
using System.Windows.Controls.Primitives;
using System.Windows.Threading;
using GalaSoft.MvvmLight.Messaging;
using Pelrovel.im.Application;
using Pelrovel.im.View;
using Ralvinia.Resources.Messages;
using Pelrovel.im.ViewModel;

namespace Pelrovel.im.Application.ViewModel.Setting
{
    public class ReminderSchedulerVM: ViewModelBase
    {
        /// <summary>
        /// Seven comma-separated "HH:mm" entries. A stored string shorter than this is completed
        /// with the matching tail.
        /// </summary>
        static string dailyPlanDefault = "09:00,09:00,09:00,09:00,09:00,09:00,09:00";
        static string dailyReviewDefault = "21:00,21:00,21:00,21:00,21:00,21:00,21:00";

        /// <summary>
        /// Reassigned from the cache's UserInfo in every method that uses it. Changes made through
        /// it, such as the padding in the getters, land on that object before anything is saved.
        /// </summary>
        private DUser _user;

        #region Properties

        /// <summary>
        /// Parsed times in stored order. Once created, Init keeps these same instances and only
        /// overwrites their elements.
        /// </summary>
        public ObservableCollection<TimeSpan> DailyPlanSchedul { get; set; }

        public ObservableCollection<TimeSpan> DailyReviewSchedul { get; set; }

        private bool _isDailyPlanRemind;
        public bool IsDailyPlanRemind
        {
            get
            {
                return _isDailyPlanRemind;
            }
            set
            {
                // Notifies only on an actual change, so repeated assignments from Init raise
                // nothing.
                if (_isDailyPlanRemind != value)
                {
                    _isDailyPlanRemind = value;
                    this.RaisePropertyChanged("IsDailyPlanRemind");
                }
            }
        }

        private bool _isDailyReviewRemind;
        public bool IsDailyReviewRemind
        {
            get
            {
                return _isDailyReviewRemind;
            }
            set
            {
                if (_isDailyReviewRemind != value)
                {
                    _isDailyReviewRemind = value;
                    this.RaisePropertyChanged("IsDailyReviewRemind");
                }
            }
        }

        private bool _isWeekendRemind;
        public bool IsWeekendRemind
        {
            get
            {
                return _isWeekendRemind;
            }
            set
            {
                if (_isWeekendRemind != value)
                {
                    _isWeekendRemind = value;
                    this.RaisePropertyChanged("IsWeekendRemind");
                }
            }
        }


        #endregion

        #region Constructors

        public ReminderSchedulerVM()
        {
            Init();
        }

        #endregion

        public void Save()
        {
            _user = MainViewModel.PelrovelCache.UserInfo;
            StringBuilder builder = new StringBuilder();
            // Skipped when null or empty, which leaves the stored string untouched. Each time is
            // written as two-digit hours and minutes, so 9:05 becomes "09:05".
            if (DailyPlanSchedul != null && DailyPlanSchedul.Count > 0)
            {
                foreach (var item in DailyPlanSchedul)
                {
                    builder.Append(item.ToString(@"hh\:mm") + ",");
                }
                // Drops the trailing comma, so "09:00,21:30," becomes "09:00,21:30". Clear is
                // needed because the same builder is reused for the review times.
                _user.DailyPlanningTimes = builder.ToString().Substring(0, builder.Length - 1);
                builder.Clear();
            }
            if (DailyReviewSchedul != null && DailyReviewSchedul.Count > 0)
            {
                foreach (var item in DailyReviewSchedul)
                {
                    builder.Append(item.ToString(@"hh\:mm") + ",");
                }
                _user.DailyReviewTimes = builder.ToString().Substring(0, builder.Length - 1);
            }
            _user.RemindDailyPlan = IsDailyPlanRemind;
            _user.RemindDailyReview = IsDailyReviewRemind;
            _user.PlanReviewRemindOnWeekends = IsWeekendRemind;

            // The whole user record is written, including any padding and forced flags the getters
            // set during Init.
            Service.UpdateUser(_user);

            MainViewModel.PelrovelCache.ResetDailyRemiderTime();
        }

        public void Init()
        {
            _user = MainViewModel.PelrovelCache.UserInfo;

            //review
            var reviews = GetDailyReviewSchedule();
            // The first call creates the collection. Later calls overwrite items in place so bound
            // views keep the same instance, since these auto-properties raise no change
            // notification.
            if (DailyReviewSchedul == null)
            {
                DailyReviewSchedul = new ObservableCollection<TimeSpan>(reviews);
            }
            else
            {
                // The count is kept: extra parsed entries are ignored and missing ones fall back
                // to 21:00.
                for (int i = 0; i < DailyReviewSchedul.Count; i++)
                {
                    if (i < reviews.Count)
                    {
                        DailyReviewSchedul[i] = reviews[i];
                    }
                    else
                    {
                        DailyReviewSchedul[i] = new TimeSpan(21, 0, 0);
                    }                    
                }
            }
            
            //plan
            var schedules = GetDailyPlanSchedul();
            if (DailyPlanSchedul == null)
            {
                DailyPlanSchedul = new ObservableCollection<TimeSpan>(schedules);
            }
            else
            {
                // Same in-place overwrite as the review times, with 09:00 as the fallback.
                for (int i = 0; i < DailyPlanSchedul.Count; i++)
                {
                    if (i < schedules.Count)
                    {
                        DailyPlanSchedul[i] = schedules[i];
                    }
                    else
                    {
                        DailyPlanSchedul[i] = new TimeSpan(9, 0, 0);
                    }
                }
            }

            // Must follow the schedule getters, which may have forced the flags to true on the
            // user before they are read here.
            IsDailyPlanRemind = GetRemindDailyPlan();
            IsDailyReviewRemind = GetRemindDailyReview();
            IsWeekendRemind = GetPlanReviewRemindOnWeekends();
        }

        #region Private Methods

        private List<TimeSpan> GetDailyPlanSchedul()
        {
            _user = MainViewModel.PelrovelCache.UserInfo;
            List<TimeSpan> dailyPlanSchedul = new List<TimeSpan>();

            if(_user.DailyPlanningTimes == null)
            {
                _user.DailyPlanningTimes = string.Empty;
            }
            // Example: stored "08:30" (5 characters) gets dailyPlanDefault.Substring(5), which is
            // ",09:00,09:00,09:00,09:00,09:00,09:00", giving seven entries. Null or empty becomes
            // the full default. Any padding also turns the plan reminder on.
            if (_user.DailyPlanningTimes.Length < dailyPlanDefault.Length)
            {
                _user.DailyPlanningTimes += dailyPlanDefault.Substring(_user.DailyPlanningTimes.Length);
                _user.RemindDailyPlan = true;
            }

            // RemoveEmptyEntries drops empty segments, so ",," does not produce a position and
            // later entries shift forward.
            List<string> times = _user.DailyPlanningTimes.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries).ToList(); 
         
            times.ForEach(time => {
                TimeSpan parsedTime = new TimeSpan();
                // A failed parse leaves TimeSpan.Zero, so an unreadable entry becomes 00:00
                // instead of being dropped.
                TimeSpan.TryParse(time, out parsedTime);
                dailyPlanSchedul.Add(parsedTime);
            });
            
            return dailyPlanSchedul;
        }

        private List<TimeSpan> GetDailyReviewSchedule()
        {
            _user = MainViewModel.PelrovelCache.UserInfo;
            List<TimeSpan> dailyReviewSchedule = new List<TimeSpan>();

            if(_user.DailyReviewTimes == null)
            {
                _user.DailyReviewTimes = string.Empty;
            }

            // Same padding as the plan times, using the 21:00 default and turning the review
            // reminder on.
            if (_user.DailyReviewTimes.Length < dailyReviewDefault.Length)
            {
                _user.DailyReviewTimes += dailyReviewDefault.Substring(_user.DailyReviewTimes.Length);
                _user.RemindDailyReview = true;
            }

            List<string> times = _user.DailyReviewTimes.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries).ToList();
            times.ForEach(time =>
            {
                TimeSpan parsedTime = new TimeSpan();
                TimeSpan.TryParse(time, out parsedTime);
                dailyReviewSchedule.Add(parsedTime);
            });
            return dailyReviewSchedule;
        }

        private bool GetRemindDailyPlan()
        {
            return _user.RemindDailyPlan;
        }

        private bool GetRemindDailyReview()
        {
            return _user.RemindDailyReview;
        }

        private bool GetPlanReviewRemindOnWeekends()
        {

            // The stored weekend flag is nullable; an unset value reads as off.
            if(_user.PlanReviewRemindOnWeekends == null)
            {
                return false;
            }

            return (bool)_user.PlanReviewRemindOnWeekends;
        }
        #endregion
    }
}
