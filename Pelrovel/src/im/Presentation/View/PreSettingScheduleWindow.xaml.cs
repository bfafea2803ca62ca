/*
 * Pre-settings dialog for the current user's work schedule: the constructor fills six combo boxes
 * with the same half-hour time list and preselects defaults, and Save copies the choices into the
 * cached user, persists them through Business.Service.UpdateUser and applies the start-on-login
 * choice. While the dialog is active it shows the owner MainWindow's foreBorder, and Save hides it
 * again in its finally block.
 */
using Pelrovel.im.View.BaseContentControl;
using IWshRuntimeLibrary;
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Windows;
using System.Windows.Input;

namespace Pelrovel.im.Presentation.View
{
    public partial class PreSettingScheduleWindow : PelrovelWindow
    {
        /// <summary>
        /// Executable name used both as the Run registry value name and as the shortcut target file
        /// name.
        /// </summary>
        private const string Pelrovel = "Pelrovel.im.exe";
        /// <summary>
        /// Per-user Run key path under HKEY_CURRENT_USER, read by the IsAutoKey getter.
        /// </summary>
        private const string subKey = "software\\microsoft\\windows\\currentversion\\run";

        public PreSettingScheduleWindow()
        {
            InitializeComponent();
            var currentTime = new TimeSpan(0, 0, 0);
            var endTime = new TimeSpan(23, 59, 59);
            var timeList =new List<string>();
		    
		    // Yields 48 entries, "00:00" to "23:30". After 23:30 the next step is 24:00, which
		    // exceeds 23:59:59 and ends the loop.
		    while (currentTime<= endTime) {
               var tempHours = currentTime.Hours;
               var tempMinutes = currentTime.Minutes;
               // Pads single-digit hours to two characters, e.g. 9 becomes "09".
               var hours = tempHours < 10 ? "0" + tempHours : tempHours.ToString();
               var minutes = tempMinutes < 10 ? "0" + tempMinutes : tempMinutes.ToString();             
               timeList.Add(string.Format("{0}:{1}", hours, minutes));
               currentTime = currentTime.Add(new TimeSpan(0, 30, 0));
            }
            
            // All six boxes share one list, so an entry's index equals its minutes since midnight
            // divided by 30.
            WorkingHoursStartCmb.ItemsSource = timeList;
            WorkingHoursEndCmb.ItemsSource = timeList;
            LunchBreakStartCmb.ItemsSource = timeList;
            LunchBreakEndCmb.ItemsSource = timeList;
            DailyPlanCmb.ItemsSource = timeList;
            DailyReviewCmb.ItemsSource = timeList;

            var user = ViewModel.MainViewModel.PelrovelCache.UserInfo;


            // Default indexes use the same mapping, e.g. 09:00 is 540 minutes, and 540 / 30 = 18,
            // the "09:00" entry. Likewise 13:30 gives 810 / 30 = 27.
            WorkingHoursStartCmb.SelectedIndex = (int)(new TimeSpan(09, 00, 00).TotalMinutes / 30);
            WorkingHoursEndCmb.SelectedIndex = (int)(new TimeSpan(18, 00, 00).TotalMinutes / 30);

            LunchBreakStartCmb.SelectedIndex = (int)(new TimeSpan(12, 00, 00).TotalMinutes / 30);
            LunchBreakEndCmb.SelectedIndex = (int)(new TimeSpan(13, 30, 00).TotalMinutes / 30);
           
            DailyPlanCmb.SelectedIndex = (int)(new TimeSpan(9, 00, 00).TotalMinutes / 30);
            DailyReviewCmb.SelectedIndex = (int)(new TimeSpan(18, 00, 00).TotalMinutes / 30);
            cbIsRemindWeekends.IsChecked = true;
            cbIsStartOnlogin.IsChecked = true;
        }

        private void SaveBtn_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                var user = ViewModel.MainViewModel.PelrovelCache.UserInfo;
                user.RemindDailyPlan = true;
                user.RemindDailyReview = true;
                user.PlanReviewRemindOnWeekends = cbIsRemindWeekends.IsChecked;
                // If a box has no selection, SelectedValue is null and ToString throws, so control
                // jumps to the catch and nothing is saved.
                user.WorkingStartTime = WorkingHoursStartCmb.SelectedValue.ToString();
                user.WorkingEndTime = WorkingHoursEndCmb.SelectedValue.ToString();
                user.LunchBreakStartTime = LunchBreakStartCmb.SelectedValue.ToString();
                user.LunchBreakEndTime = LunchBreakEndCmb.SelectedValue.ToString();
                var dailyPlanTimes = new System.Text.StringBuilder();
                // Repeats the single plan time seven times, giving one entry per weekday.
                for (int i = 1; i <= 7; i++)
                {
                    dailyPlanTimes.Append(DailyPlanCmb.SelectedValue);
                    dailyPlanTimes.Append(",");
                }
                // Drops the trailing comma, e.g. "09:00,09:00,09:00,09:00,09:00,09:00,09:00".
                user.DailyPlanningTimes = dailyPlanTimes.Remove(dailyPlanTimes.Length - 1, 1).ToString();
                // Reuses the builder for review times, so it must be emptied first.
                dailyPlanTimes.Clear();
                for (int i = 1; i <= 7; i++)
                {
                    dailyPlanTimes.Append(DailyReviewCmb.SelectedValue);
                    dailyPlanTimes.Append(",");
                }
                user.DailyReviewTimes = dailyPlanTimes.Remove(dailyPlanTimes.Length - 1,1).ToString();
                Business.Service.UpdateUser(user);
                // Runs after UpdateUser, so a failed update skips the start-on-login change.
                IsAutoKey = cbIsStartOnlogin.IsChecked ?? false;
                this.Close();

            }
            catch (Exception ex)
            {
                var logger = NLog.LogManager.GetCurrentClassLogger();
                logger.Error("预设置保存失败。" + ex);
                global::Pelrovel.im.View.Alert.Show(global::Pelrovel.im.View.AlertType.Error, App.Message("solution_E082"));
            }
            finally
            {                
                // Runs on success and failure alike, hiding the overlay that Window_Activated
                // shows on the owner.
                var mainWindow = this.Owner as MainWindow;
                mainWindow.foreBorder.Visibility = Visibility.Hidden;
            }
        }
        private bool IsAutoKey
        {
            get
            {
                try
                {
                    // True when the Run key holds a value named after the executable; any
                    // exception while opening or reading yields false.
                    return Registry.CurrentUser.
                                         OpenSubKey(subKey, true).GetValue(Pelrovel) != null ? true : false;
                }
                catch 
                {
                    return false;
                }
                
            }
            set 
            {       
                // The shortcut target is the executable file name in the directory of the running
                // assembly.
                string dir  = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
                string exe = @"\" + Pelrovel;
                string urlPelrovel = dir + exe;              
                try
                {
                    // True creates or overwrites Pelrovel.im.lnk in the user's Startup folder, and
                    // false deletes that shortcut if it exists.
                    if (value)
                    {
                        WshShell shell=new WshShell();                        
                        IWshShortcut shortcut = shell.CreateShortcut(Environment.GetFolderPath(Environment.SpecialFolder.Startup) + "\\Pelrovel.im.lnk") as IWshShortcut;          
                        shortcut.TargetPath = urlPelrovel;
                        shortcut.Save();                        
                    }
                    else
                    {
                        if (File.Exists(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Startup), "Pelrovel.im.lnk")))
                        {
                            File.Delete(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Startup), "Pelrovel.im.lnk"));
                        }
                    }
                }
                catch 
                {
                    // Failures are logged with the target path and swallowed, so SaveBtn_Click
                    // still closes the window.
                    var logger = NLog.LogManager.GetCurrentClassLogger();
                    logger.Error("开机启动注册失败: " + urlPelrovel);
                }

               
            }        
        }

        private void Window_Activated(object sender, EventArgs e)         
        {
            var mainWindow = this.Owner as MainWindow;
            // Runs on every activation, so the owner's foreBorder stays visible while this dialog
            // is in front.
            mainWindow.foreBorder.Visibility = Visibility.Visible;
        }
        private void Border_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Lets the user move the window by dragging the border with the left mouse button.
            this.DragMove();           
        }
    }
}
