/*
 * An inbox list that sets ShowEncourage to true when removing an item leaves it empty, and raises
 * PropertyChanged so bindings can show an encouragement prompt. If that happens before 14:00, a
 * one-hour timer later clears the flag. Adding an item stops a pending timer. The flag lives in a
 * static field, so every instance shares it, and a messenger message can also set it.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Animation;
using GalaSoft.MvvmLight.Command;
using System.Timers;
using System.Windows.Threading;
using System.ComponentModel;
using System.Collections.Specialized;

namespace Ralvinia.Resources.Controls
{
    /// <summary>
    /// -Inbox清空时出现的励志提示
    /// </summary>
    public class InboxView : ItemsControl, INotifyPropertyChanged
    {
        #region 依赖定义
        /// <summary>
        /// 添加任务的命令
        /// </summary>
        public static readonly DependencyProperty AddATaskCommandProperty =
            DependencyProperty.Register("AddATaskCommand", typeof(ICommand),
            typeof(InboxView), new PropertyMetadata(null));
        #endregion

        #region 属性定义
        /// <summary>
        /// 新增任务的命令
        /// </summary>
        public ICommand AddATaskCommand
        {
            get { return (ICommand)GetValue(AddATaskCommandProperty); }
            set { SetValue(AddATaskCommandProperty, value); }
        }
        #endregion

        /// <summary>
        /// Static, so every InboxView shares it. The setter notifies only the instance it was
        /// called on, and the messenger callback writes the field with no notification at all.
        /// </summary>
        private static bool showEncourage = false;
        /// <summary>
        /// 励志提示
        /// </summary>
        public bool ShowEncourage
        {
            get { return showEncourage; }
            set
            {
                if (ShowEncourage != value)
                {
                    showEncourage = value;
                    OnPropertyChanged("ShowEncourage"); //属性改变
                }
            }
        }

        static InboxView()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(InboxView),
                new FrameworkPropertyMetadata(typeof(InboxView)));
            // 处理完收集箱后回到收集箱时显示激励提示（新建的视图读到 showEncourage）
            GalaSoft.MvvmLight.Messaging.Messenger.Default.Register<ShowEncourageMessage>(typeof(InboxView), m => showEncourage = true);
        }

        /// <summary>
        /// Per-instance timer that ticks on the UI dispatcher at DataBind priority.
        /// </summary>
        DispatcherTimer encourageTimer = new DispatcherTimer(DispatcherPriority.DataBind);
        /// <summary>
        /// 构造函数
        /// </summary>
        public InboxView()
        {
            encourageTimer.Tick += new EventHandler(EncourageTimeTick);
            // One hour: new TimeSpan(1, 0, 0) is hours, minutes, seconds.
            encourageTimer.Interval = new TimeSpan(1, 0, 0);
        }

        private void EncourageTimeTick(object sender, EventArgs e)
        {
            // Hides the prompt and stops the timer, so it fires only once per start.
            ShowEncourage = false;
            encourageTimer.Stop();
        }

        protected override void OnItemsChanged(NotifyCollectionChangedEventArgs e)
        {
            base.OnItemsChanged(e);

            if (e.Action == NotifyCollectionChangedAction.Add)
            {
                // Stops a pending hide, but ShowEncourage stays as it is.
                if (encourageTimer.IsEnabled)
                    encourageTimer.Stop();
            }

            if (e.Action == NotifyCollectionChangedAction.Remove)
            {
                // Only a Remove that leaves the list empty triggers the prompt; a Reset, such as
                // Clear(), does not go through this branch.
                if (Items.Count == 0)
                {
                    ShowEncourage = true;

                    // Compares the local time of day with 14:00. Example: at 13:59 the timer
                    // starts and the prompt hides at 14:59. At 14:00 or later no timer starts, and
                    // the flag stays true until something else clears it.
                    if (DateTime.Now.TimeOfDay.CompareTo(new TimeSpan(14, 0, 0)) < 0)
                    {
                        encourageTimer.Start();
                    }
                }
            }
        }

        /// <summary>
        /// 公开的属性变化通知事件
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// PropertyChanged的辅助方法，用于通知外界属性变化
        /// </summary>
        protected void OnPropertyChanged(string name)
        {
            // Copying the delegate to a local keeps it from changing to null between the check and
            // the call.
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(name));
            }
        }
    }
}
