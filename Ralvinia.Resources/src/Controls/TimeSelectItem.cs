/*
 * Provides a time-of-day picker that shows the chosen time as text and, on click, swaps to a
 * drop-down of half-hour times. The constructor fills the list from 0:00 to 23:30. Raising
 * MinTimeSpan trims earlier entries from the front and pulls TimeProperty up to the new minimum,
 * while lowering it inserts entries back. Clicking the text block hides it and shows the focused
 * combo box; a selection, or focus leaving the box, writes the chosen value to TimeProperty and
 * swaps back. OnApplyTemplate must run before any of this, since it attaches the handlers and
 * caches the combo box.
 */
using System;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Ralvinia.Resources.Controls
{
    [TemplatePart(Name = "PART_textBlock", Type = typeof(TextBlock))]
    [TemplatePart(Name = "PART_comboBox", Type = typeof(ComboBox))]
    public class TimeSelectItem : ContentControl
    {
        /// <summary>
        /// Cached by OnApplyTemplate and reassigned from the sender when focus leaves.
        /// </summary>
        ComboBox cbSelect;

        public TimeSpan TimeProperty
        {
            get { return (TimeSpan)GetValue(TimePropertyProperty); }
            set { SetValue(TimePropertyProperty, value); }
        }
        public static readonly DependencyProperty TimePropertyProperty =
            DependencyProperty.Register("TimeProperty", typeof(TimeSpan), typeof(TimeSelectItem),
            new PropertyMetadata(new TimeSpan(0, 0, 0)));

        /// <summary>
        /// When false, clicks on the text block are ignored, so the drop-down cannot open while the
        /// current time still shows.
        /// </summary>
        public bool IsEnable { get { return (bool)GetValue(IsEnableProperty); } set { SetValue(IsEnableProperty, value); } }
        public static readonly DependencyProperty IsEnableProperty =
            DependencyProperty.Register("IsEnable", typeof(bool), typeof(TimeSelectItem), new UIPropertyMetadata(true));


        public TimeSelectItem()
        {
            DefaultStyleKey = typeof(TimeSelectItem);
            TimeSpanList = new ObservableCollection<TimeSpan>();

            var item = new TimeSpan(0, 0, 0);
            var endItem = new TimeSpan(23, 59, 59);
            // Steps by 30 minutes from 0:00. After 23:30 the next step is 24:00, which exceeds
            // 23:59:59, so the list starts with exactly 48 entries.
            while (item <= endItem)
            {
                TimeSpanList.Add(new TimeSpan(item.Hours, item.Minutes, item.Seconds));
                item = item.Add(new TimeSpan(0, 30, 0));
            }
        }

        private readonly string PART_TXTBLOCK = "PART_textBlock";
        private readonly string PART_COMBOBOX = "PART_comboBox";

        /// <summary>
        /// Keeps TimeSpanList starting at the new minimum. For example, raising it from 0:00 to
        /// 2:00 finds 2:00 at index 4 and removes the four entries 0:00 to 1:30, and a selected
        /// 1:00 becomes 2:00. Lowering it from 2:00 to 1:00 inserts 1:00 at index 0 and 1:30 at
        /// index 1, then stops at the old minimum.
        /// </summary>
        private static void MinTimePropertyChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var newNullValue = e.NewValue as TimeSpan? ?? new TimeSpan(0, 0, 0);
            var oldNullValue = e.OldValue as TimeSpan? ?? new TimeSpan(0, 0, 0);

            if (e.NewValue != e.OldValue)
            {
                var item = d as TimeSelectItem;
                if (item != null)
                {
                    if (newNullValue > oldNullValue)
                    {
                        // A minimum that is not a half-hour value is not in the list, so IndexOf
                        // returns -1 and the loop removes nothing.
                        var index = item.TimeSpanList.IndexOf(newNullValue);
                        if (item.TimeProperty < newNullValue)
                        {
                            item.TimeProperty = newNullValue;
                        }
                        if (item.TimeProperty < newNullValue)
                        {
                            item.TimeProperty = newNullValue;
                        }
                        for (int i = 0; i < index; i++)
                        {
                            item.TimeSpanList.RemoveAt(0);
                        }
                    }
                    else
                    {
                        var endItem = oldNullValue;
                        var temp = new TimeSpan(newNullValue.Hours, newNullValue.Minutes, newNullValue.Seconds);
                        int index = 0;
                        while (temp < endItem)
                        {
                            // Inserting at a rising index keeps the restored entries in ascending
                            // order ahead of the entries already present.
                            item.TimeSpanList.Insert(index, new TimeSpan(temp.Hours, temp.Minutes, temp.Seconds));
                            temp = temp.Add(new TimeSpan(0, 30, 0));
                            index++;
                        }
                    }
                }
            }
        }

        public ObservableCollection<TimeSpan> TimeSpanList
        {
            get { return (ObservableCollection<TimeSpan>)GetValue(TimeSpanListProperty); }
            set { SetValue(TimeSpanListProperty, value); }
        }
        public static readonly DependencyProperty TimeSpanListProperty =
            DependencyProperty.Register("TimeSpanList", typeof(ObservableCollection<TimeSpan>),
            typeof(TimeSelectItem), new PropertyMetadata(null));


        public TimeSpan MinTimeSpan
        {
            get { return (TimeSpan)GetValue(MinTimeSpanProperty); }
            set { SetValue(MinTimeSpanProperty, value); }
        }
        public static readonly DependencyProperty MinTimeSpanProperty =
            DependencyProperty.Register("MinTimeSpan", typeof(TimeSpan), typeof(TimeSelectItem),
            new PropertyMetadata(new TimeSpan(0, 0, 0), new PropertyChangedCallback(MinTimePropertyChangedCallback)));


        /// <summary>
        /// Both named parts must exist in the template, because the results of GetTemplateChild are
        /// used without a null check.
        /// </summary>
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            var tbShow = GetTemplateChild(PART_TXTBLOCK) as TextBlock;
            tbShow.MouseLeftButtonDown += new MouseButtonEventHandler(tbShow_MouseLeftButtonDown);

            cbSelect = GetTemplateChild(PART_COMBOBOX) as ComboBox;
            cbSelect.SelectionChanged += new SelectionChangedEventHandler(cbSelect_SelectionChanged);
            cbSelect.LostFocus += new RoutedEventHandler(cbSelect_LostFocus);
        }

        private void cbSelect_LostFocus(object sender, RoutedEventArgs e)
        {
            // LostFocus bubbles up from elements inside the combo box, such as its drop-down
            // items. This check makes the swap back happen only once keyboard focus has left the
            // whole combo box.
            if (!cbSelect.IsKeyboardFocusWithin)
            {
                cbSelect = sender as ComboBox;
                cbSelect.Visibility = System.Windows.Visibility.Hidden;

                // An empty selection makes SelectedValue null, which keeps the previous time.
                TimeProperty = cbSelect.SelectedValue as TimeSpan? ?? TimeProperty;

                var TxtBlock = GetTemplateChild(PART_TXTBLOCK) as TextBlock;
                TxtBlock.Visibility = System.Windows.Visibility.Visible;
            }
        }

        private void cbSelect_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            var comboBox = sender as ComboBox;
            comboBox.Visibility = System.Windows.Visibility.Hidden;

            TimeProperty = comboBox.SelectedValue as TimeSpan? ?? new TimeSpan(0, 0, 0);

            var TxtBlock = GetTemplateChild(PART_TXTBLOCK) as TextBlock;
            TxtBlock.Visibility = System.Windows.Visibility.Visible;
        }

        private void tbShow_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (IsEnable)
            {
                var tb = sender as TextBlock;
                tb.Visibility = System.Windows.Visibility.Hidden;
                var cb = GetTemplateChild(PART_COMBOBOX) as ComboBox;
                cb.Visibility = System.Windows.Visibility.Visible;

                // Giving the combo box focus is what lets the LostFocus handler close it later
                // when the user clicks elsewhere.
                cb.Focus();
            }
        }
    }
}
