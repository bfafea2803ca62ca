/*
 * Edits a duration as two integer properties, Hours and Mins, which bind two-way by default.
 * Whenever either one changes, the control broadcasts an EstimedTimeMessage through the MVVM Light
 * default messenger. The message carries no values, so receivers must read the bound data
 * themselves. Setting IsFocus to true moves keyboard focus into the hours box and selects its
 * text, and OnApplyTemplate repeats this when IsFocus was already true before the box existed.
 */
using System.Windows;
using System.Windows.Controls;
using GalaSoft.MvvmLight.Messaging;

namespace Ralvinia.Resources.Controls
{
    /// <summary>
    /// 用时输入：小时和分钟两个输入框；值改变时发出 EstimedTimeMessage；IsFocus 变为 true 时焦点回到小时输入框
    /// </summary>
    [TemplatePart(Name = "PART_Hours", Type = typeof(TextBox))]
    [TemplatePart(Name = "PART_Mins", Type = typeof(TextBox))]
    public class EstimatedTimeControl : Control
    {
        /// <summary>
        /// Set from the template; null when PART_Hours is missing, and focus requests then do
        /// nothing.
        /// </summary>
        private TextBox _hoursBox;

        public static readonly DependencyProperty HoursProperty =
            DependencyProperty.Register("Hours", typeof(int), typeof(EstimatedTimeControl),
            new FrameworkPropertyMetadata(0, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnTimeChanged));

        public static readonly DependencyProperty MinsProperty =
            DependencyProperty.Register("Mins", typeof(int), typeof(EstimatedTimeControl),
            new FrameworkPropertyMetadata(0, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnTimeChanged));

        public static readonly DependencyProperty IsFocusProperty =
            DependencyProperty.Register("IsFocus", typeof(bool), typeof(EstimatedTimeControl),
            new PropertyMetadata(false, OnIsFocusChanged));

        public int Hours
        {
            get { return (int)GetValue(HoursProperty); }
            set { SetValue(HoursProperty, value); }
        }

        public int Mins
        {
            get { return (int)GetValue(MinsProperty); }
            set { SetValue(MinsProperty, value); }
        }

        public bool IsFocus
        {
            get { return (bool)GetValue(IsFocusProperty); }
            set { SetValue(IsFocusProperty, value); }
        }

        static EstimatedTimeControl()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(EstimatedTimeControl), new FrameworkPropertyMetadata(typeof(EstimatedTimeControl)));
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            _hoursBox = GetTemplateChild("PART_Hours") as TextBox;
            // If IsFocus became true before the template was applied, the change callback found no
            // box, so focus is applied here instead.
            if (IsFocus) FocusHours();
        }

        /// <summary>
        /// Shared by Hours and Mins; property callbacks run only on a real change, so setting Hours
        /// from 2 to 2 sends nothing.
        /// </summary>
        private static void OnTimeChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            Messenger.Default.Send<EstimedTimeMessage>(new EstimedTimeMessage());
        }

        private static void OnIsFocusChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var control = d as EstimatedTimeControl;
            // Only a change to true moves focus, so a binding must go back to false before another
            // true can refocus.
            if (control != null && (bool)e.NewValue)
                control.FocusHours();
        }

        private void FocusHours()
        {
            if (_hoursBox != null)
            {
                _hoursBox.Focus();
                // Selecting all lets typing replace the old hours instead of appending to them.
                _hoursBox.SelectAll();
            }
        }
    }
}
