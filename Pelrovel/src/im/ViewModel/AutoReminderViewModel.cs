/*
 * Presents a task for a reminder display, giving its title as the note and a one-line start-to-end
 * time range built from the task's timestamps.
 */
using Pelrovel.DataAccess;
using Pelrovel.DataAccess.Util;

namespace Pelrovel.im.ViewModel
{
    public class AutoReminderViewModel : GalaSoft.MvvmLight.ViewModelBase
    {
        #region PROPERTIES
        private Task _task;


        public string ReminderNote {
            get { return _task.Title; }
        }

        /// <summary>
        /// Each end shows "/" when its timestamp is 0; otherwise it shows the converted date, plus
        /// the short time unless the task is all day. A task with no start but with an end reads "/
        /// - " followed by the end date.
        /// </summary>
        public string ReminderTimeSpan {
            get {
                string span = string.Empty;
                if (_task.StartAt == 0) { span += "/"; }
                else {
                    var startAt = DateUtils.ConvertToDateTime(_task.StartAt);
                    if (_task.AllDay) { span += startAt.ToShortDateString(); }
                    else { span = span + startAt.ToShortDateString() + " " + startAt.ToShortTimeString(); }
                }
                span += " - ";
                if (_task.EndAt == 0) { span += "/"; }
                else {
                    var endAt = DateUtils.ConvertToDateTime(_task.EndAt);
                    if (_task.AllDay) { span += endAt.ToShortDateString(); }
                    else { span = span + endAt.ToShortDateString() + " " + endAt.ToShortTimeString(); }
                }
                return span;
            }
        }
        #endregion

        public AutoReminderViewModel(Task task) {
            _task = task;

        }
    }
}
