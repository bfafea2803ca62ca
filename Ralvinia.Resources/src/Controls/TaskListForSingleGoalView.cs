/*
 * Shows a templated list of tasks with an input box that submits a new task title when Enter is
 * pressed. OnApplyTemplate finds the box part and hooks its KeyDown event, and the handler passes
 * the trimmed text to the AddTaskForCurrentPrj command. IsAddBarVisible and ReminderMsg are plain
 * dependency properties with default values, ready for the template to bind.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Ralvinia.Resources.Controls
{
    [TemplatePart(Name = "PART_TaskListForSingleGoalView", Type = typeof(ScrollViewer))]    
    public class TaskListForSingleGoalView : ItemsControl
    {
        private TextBox txtNewTask;

        static TaskListForSingleGoalView()
        {
            FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof(TaskListForSingleGoalView), new FrameworkPropertyMetadata(typeof(TaskListForSingleGoalView)));
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            txtNewTask = GetTemplateChild("PART_NewTaskTitle") as TextBox;
            if (txtNewTask != null)
                txtNewTask.KeyDown += txtNewTask_KeyDown;
        }

        /// <summary>
        /// Acts only on Enter, with text that is non-empty after trimming, and only when a command
        /// is bound. It then runs the command with the trimmed text, clears the box and marks the
        /// key handled. Example: "  report  " is sent as "report". With no command bound, the text
        /// stays and the key event goes on.
        /// </summary>
        void txtNewTask_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return && txtNewTask != null)
            {
                if (!string.IsNullOrEmpty(txtNewTask.Text.Trim()))
                {
                    if (AddTaskForCurrentPrj != null)
                    {
                        AddTaskForCurrentPrj.Execute(txtNewTask.Text.Trim());
                        txtNewTask.Clear();
                        e.Handled = true;
                    }
                }
            }
        }

        public static readonly DependencyProperty IsAddBarVisibleProperty =
            DependencyProperty.Register("IsAddBarVisible", typeof(bool), typeof(TaskListForSingleGoalView), null);

        public static readonly DependencyProperty ReminderMsgProperty =
            DependencyProperty.Register("ReminderMsg", typeof(string), typeof(TaskListForSingleGoalView), null);

        public ICommand AddTaskForCurrentPrj
        {
            get { return (ICommand)GetValue(AddTaskForCurrentPrjProperty); }
            set
            {
                SetValue(AddTaskForCurrentPrjProperty, value);
            }
        }

        public string ReminderMsg
        {
            get { return (string)GetValue(ReminderMsgProperty); }
            set { SetValue(ReminderMsgProperty, value); }
        }

        public bool IsAddBarVisible
        {
            get { return (bool)GetValue(IsAddBarVisibleProperty); }
            set { SetValue(IsAddBarVisibleProperty, value); }
        }

        /// <summary>
        /// Declared after its accessor; static fields are initialized before any instance accessor
        /// can run, so the order is harmless.
        /// </summary>
        public static readonly DependencyProperty AddTaskForCurrentPrjProperty =
            DependencyProperty.Register("AddTaskForCurrentPrj", typeof(ICommand), typeof(TaskListForSingleGoalView), null);
    }
}
