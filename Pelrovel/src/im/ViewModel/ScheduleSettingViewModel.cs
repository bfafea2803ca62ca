/*
 * Collects a start date and a timed-or-all-day choice for one or more tasks. On confirmation it
 * writes them into every task, sets each Attribute to "plan", clears the scheduling state on the
 * main view model and broadcasts the list through the default Messenger. The constructor seeds the
 * dialog; the OK command applies the start through SetTaskStartAt before changing AllDay.
 */
using System;
using System.Collections.Generic;
using GalaSoft.MvvmLight;
using Pelrovel.DataAccess;
using Pelrovel.DataAccess.Util;
using System.Windows.Input;
using GalaSoft.MvvmLight.Command;

namespace Pelrovel.im.ViewModel
{
    public class ScheduleSettingViewModel:ViewModelBase
    {
        List<Task> _tasks;
        public ScheduleSettingViewModel(List<Task> tasks)
        {
            _tasks = tasks;
            StartAt = DateUtils.StartOfDayAfterTomorrow();
            // Only a single task seeds the time of day and the timed flag. With several tasks the
            // dialog starts untimed at the bare StartOfDayAfterTomorrow value. Example: one task
            // starting at 14:30 and not all-day gives IsSetTime true and StartAt at that base plus
            // 14:30.
            if (_tasks.Count == 1)
            {
                IsSetTime = !_tasks[0].AllDay;
                StartAt += _tasks[0].StartAtDateTime.TimeOfDay;
            }
        }

        public List<Task> Tasks
        {
            get
            {
                return _tasks;
            }
            set
            {
                if (_tasks != value)
                {
                    _tasks = value;
                }
            }
        }


        private DateTime _startAt;
        public DateTime StartAt
        {
            get
            {
                return _startAt;
            }
            set
            {
                if (_startAt != value)
                {
                    _startAt = value;
                    RaisePropertyChanged(() => StartAt);
                }
            }
        }

        /// <summary>
        /// 影响Task.AllDay
        /// </summary>
        private bool _isSetTime;
        public bool IsSetTime
        {
            get
            {
                return _isSetTime;
            }
            set
            {
                if (IsSetTime != value)
                {
                    _isSetTime = value;
                    RaisePropertyChanged(()=>IsSetTime);
                }
            }
        }

        private ICommand _scheduleSettingOkCommand;
        public ICommand ScheduleSettingOkCommand
        {
            get
            {
                if (_scheduleSettingOkCommand == null)
                {
                    _scheduleSettingOkCommand = new RelayCommand(
                        () =>
                        {
                            // SetTaskStartAt reads IsSetTime, and AllDay is then set from the same
                            // flag, so the stored start and the all-day state agree.
                            SetTaskStartAt(StartAt);
                            Tasks.ForEach(t=>
                                {
                                    t.AllDay = !_isSetTime;
                                    t.Attribute = "plan";
                                });
                            // The dragging flag and ScheduleSettingVm on the main view model are
                            // reset before the list is sent.
                            ViewModelLocator.MainStatic.IsDraggingToSchedule = false;
                            ViewModelLocator.MainStatic.ScheduleSettingVm = null;
                            GalaSoft.MvvmLight.Messaging.Messenger.Default.Send(Tasks);
                        });
                }
                return _scheduleSettingOkCommand;
            }
        }

        private void SetTaskStartAt(DateTime datetime)
        {
            Tasks.ForEach(task =>
            {
                if (IsSetTime)
                {
                    task.StartAt = datetime.TotalMilliseconds();
                }
                else
                {
                    task.StartAt = datetime.GetYMD().TotalMilliseconds();
                }

                // An EndAt of 0 is left alone. Otherwise an end earlier than the new start is
                // pulled up to it; for example, start 5000 and end 3000 give end 5000.
                if (task.EndAt != 0 && task.StartAt > task.EndAt)
                {
                    task.EndAt = task.StartAt;
                }
            });
        }

    }
}
