/*
 * The settings page MainWindow shows over its content while MainViewModel.IsSetting is true. It
 * edits the two global hotkeys (typing a key combination into a box records it), the language, the
 * daily plan and review reminder times (MainViewModel.ReminderSchedulerVM) and the quick-add
 * prompts (MainViewModel.GuideVM). InitValues loads the stored values; Save applies and stores them and closes the page, Back closes
 * it without storing anything.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Microsoft.Win32;
using Pelrovel.Business.Util;
using Pelrovel.im.Utility;
using Pelrovel.im.View.BaseContentControl;
using Pelrovel.im.ViewModel;

namespace Pelrovel.im.View
{
    /// <summary>
    /// SettingView.xaml 的交互逻辑
    /// </summary>
    public partial class SettingView : PelrovelUserControl
    {
        private static readonly string[] Languages = { "en-US" };

        internal MainWindow _ownerWindow;
        private TimeSpan? _planTime;
        private TimeSpan? _reviewTime;

        public SettingView()
        {
            InitializeComponent();
        }

        public void InitValues()
        {
            winShowHotKeyTb.Text = RegistryUtils.GetWinShowHotKey();
            quickTaskHotKeyTb.Text = RegistryUtils.GetQuickTaskHotKey();

            string language = RegistryUtils.GetLanguage() ?? Thread.CurrentThread.CurrentCulture.Name;
            languageCmb.Items.Clear();
            foreach (var each in Languages)
            {
                languageCmb.Items.Add(each);
            }
            if (!languageCmb.Items.Contains(language))
            {
                languageCmb.Items.Add(language);
            }
            languageCmb.SelectedItem = language;

            var vm = DataContext as MainViewModel;
            if (vm != null)
            {
                vm.ReminderSchedulerVM.Init();
                vm.GuideVM.Refresh();
                _planTime = FillTimes(planTimeCmb, vm.ReminderSchedulerVM.DailyPlanSchedul);
                _reviewTime = FillTimes(reviewTimeCmb, vm.ReminderSchedulerVM.DailyReviewSchedul);
            }
            newGuideTb.Clear();
        }

        /// <summary>
        /// Offers the times of the day in half hours, plus the first stored time if it is not one
        /// of them, and selects that first time. Returns it, or null when nothing is stored.
        /// </summary>
        private static TimeSpan? FillTimes(ComboBox comboBox, IList<TimeSpan> schedule)
        {
            comboBox.Items.Clear();
            for (var time = TimeSpan.Zero; time < TimeSpan.FromDays(1); time += TimeSpan.FromMinutes(30))
            {
                comboBox.Items.Add(time);
            }
            if (schedule == null || schedule.Count == 0)
            {
                return null;
            }
            if (!comboBox.Items.Contains(schedule[0]))
            {
                comboBox.Items.Add(schedule[0]);
            }
            comboBox.SelectedItem = schedule[0];
            return schedule[0];
        }

        /// <summary>
        /// A time picked other than the one shown at first becomes the time of every day.
        /// </summary>
        private static void ApplyTime(ComboBox comboBox, TimeSpan? shown, IList<TimeSpan> schedule)
        {
            if (schedule == null || !(comboBox.SelectedItem is TimeSpan) || (TimeSpan)comboBox.SelectedItem == shown)
            {
                return;
            }
            for (int i = 0; i < schedule.Count; i++)
            {
                schedule[i] = (TimeSpan)comboBox.SelectedItem;
            }
        }

        private void saveBtn_Click(object sender, RoutedEventArgs e)
        {
            var vm = DataContext as MainViewModel;
            if (vm == null)
            {
                return;
            }

            if (_ownerWindow != null)
            {
                string winShowHotKey = winShowHotKeyTb.Text;
                if (winShowHotKey != RegistryUtils.GetWinShowHotKey()
                    && _ownerWindow.SetWinShowHotKeys(UtilityMethods.GetKeys(winShowHotKey)))
                {
                    RegistryUtils.SetWinShowHotKey(winShowHotKey);
                }
                string quickTaskHotKey = quickTaskHotKeyTb.Text;
                if (quickTaskHotKey != RegistryUtils.GetQuickTaskHotKey()
                    && _ownerWindow.SetQuickTaskHotKeys(UtilityMethods.GetKeys(quickTaskHotKey)))
                {
                    RegistryUtils.SetQuickTaskHotKey(quickTaskHotKey);
                }
            }

            var language = languageCmb.SelectedItem as string;
            if (language != null && language != RegistryUtils.GetLanguage())
            {
                RegistryUtils.SetLanguage(language);
                MainWindow.reloadLanguageResouse(language);
            }

            ApplyTime(planTimeCmb, _planTime, vm.ReminderSchedulerVM.DailyPlanSchedul);
            ApplyTime(reviewTimeCmb, _reviewTime, vm.ReminderSchedulerVM.DailyReviewSchedul);
            vm.ReminderSchedulerVM.Save();
            vm.GuideVM.Save();

            vm.IsSetting = false;
        }

        private void backBtn_Click(object sender, RoutedEventArgs e)
        {
            var vm = DataContext as MainViewModel;
            if (vm != null)
            {
                vm.IsSetting = false;
            }
        }

        /// <summary>
        /// Records the pressed combination as "Ctrl+Alt+Shift+Key", the form RegistryUtils keeps and
        /// UtilityMethods.GetKeys reads. A key pressed without Ctrl, Alt or Shift is not taken.
        /// </summary>
        private void HotKeyTb_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            var key = e.Key == Key.System ? e.SystemKey : e.Key;
            var modifiers = Keyboard.Modifiers & (ModifierKeys.Control | ModifierKeys.Alt | ModifierKeys.Shift);
            if (modifiers == ModifierKeys.None)
            {
                return;
            }
            e.Handled = true;
            if (key == Key.LeftCtrl || key == Key.RightCtrl || key == Key.LeftAlt || key == Key.RightAlt
                || key == Key.LeftShift || key == Key.RightShift || key == Key.LWin || key == Key.RWin)
            {
                return;
            }

            string text = string.Empty;
            if ((modifiers & ModifierKeys.Control) != 0)
            {
                text += "Ctrl+";
            }
            if ((modifiers & ModifierKeys.Alt) != 0)
            {
                text += "Alt+";
            }
            if ((modifiers & ModifierKeys.Shift) != 0)
            {
                text += "Shift+";
            }
            text += ((System.Windows.Forms.Keys)KeyInterop.VirtualKeyFromKey(key)).ToString();
            ((TextBox)sender).Text = text;
        }

        private void addGuideBtn_Click(object sender, RoutedEventArgs e)
        {
            var vm = DataContext as MainViewModel;
            if (vm == null || string.IsNullOrWhiteSpace(newGuideTb.Text))
            {
                return;
            }
            vm.GuideVM.AddCommand.Execute(newGuideTb.Text.Trim());
            newGuideTb.Clear();
        }

        private void importGuidesBtn_Click(object sender, RoutedEventArgs e)
        {
            var vm = DataContext as MainViewModel;
            var dialog = new OpenFileDialog { Filter = "Text files (*.txt)|*.txt" };
            if (vm != null && dialog.ShowDialog() == true)
            {
                vm.GuideVM.ImportCommand.Execute(dialog.FileName);
            }
        }

        private void exportGuidesBtn_Click(object sender, RoutedEventArgs e)
        {
            var vm = DataContext as MainViewModel;
            var dialog = new SaveFileDialog { Filter = "Text files (*.txt)|*.txt" };
            if (vm != null && dialog.ShowDialog() == true)
            {
                vm.GuideVM.ExportCommand.Execute(dialog.FileName);
            }
        }
    }
}
