/*
 * Drives a WPF control for one filter condition: the user picks a field, and the control then
 * shows the editor that fits that field. Changing Option switches which inputs are visible and
 * drops the cached options popup. SelectedOptionNames, a list of field keys, removes or restores
 * entries in this control's OptionList, so a field already in that list is not offered again,
 * except this control's own field. Popups are built on first click from Service lookups, and
 * chosen items are written back to the AdvancedFilterOption in DataContext through
 * CheckedOptionCommand and ContactsClickCommand. MultiOption backs each checkbox entry, and
 * Int32ToVisiblityConverter hides an element when a count is one or less.
 */
using Pelrovel.Business;
using Pelrovel.DataAccess;
using Pelrovel.im.ViewModel;
using GalaSoft.MvvmLight.Command;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using BaseE = Pelrovel.DataAccess.Common;

namespace Pelrovel.im.View.AdvancedFilterControls
{
    public partial class AdvancedFitlerOptionBar : Pelrovel.im.View.BaseContentControl.PelrovelUserControl
    {
        /// <summary>
        /// Option holds a field key such as "status" or "deadline". On every change,
        /// ChangeSelectedOption runs first with a null argument, and only then does the field
        /// decide which editor is visible.
        /// </summary>
        public static readonly DependencyProperty OptionProperty = DependencyProperty.Register("Option", typeof(string), typeof(AdvancedFitlerOptionBar), new UIPropertyMetadata(null,
            delegate(DependencyObject sender, DependencyPropertyChangedEventArgs arg)
            {
                if (sender != null && sender is AdvancedFitlerOptionBar)
                {
                    AdvancedFitlerOptionBar me = sender as AdvancedFitlerOptionBar;

                    if (me.ChangeSelectedOption != null)
                    {
                        me.ChangeSelectedOption.Execute(null);
                    }

                    string optionName = (string)arg.NewValue;
                    // The five list fields show only the options text box. "startTime" and
                    // "deadline" show the date choice box. Any other key, including null, falls to
                    // the last branch.
                    if (optionName == "status" || optionName == "priority" || optionName == "context" || optionName == "project" || optionName == "tag")
                    {
                        me.InOrExcludeOptionCb.Visibility = Visibility.Collapsed;
                        me.DateTimeOptionCb.Visibility = Visibility.Collapsed;
                        me.ContactTb.Visibility = Visibility.Collapsed;
                        me.OptionsTb.Visibility = Visibility.Visible;
                    }
                    else if (optionName == "startTime" || optionName == "deadline")
                    {
                        me.InOrExcludeOptionCb.Visibility = Visibility.Collapsed;
                        me.DateTimeOptionCb.Visibility = Visibility.Visible;
                        me.ContactTb.Visibility = Visibility.Collapsed;
                        me.OptionsTb.Visibility = Visibility.Collapsed;
                    }
                    else
                    {
                        // The fallback layout shows the include/exclude box together with the
                        // contact box.
                        me.InOrExcludeOptionCb.Visibility = Visibility.Visible;
                        me.DateTimeOptionCb.Visibility = Visibility.Collapsed;
                        me.ContactTb.Visibility = Visibility.Visible;
                        me.OptionsTb.Visibility = Visibility.Collapsed;
                    }

                    // The custom time panel is closed on every field change. Only a later
                    // DateTimeOption of "n:m" opens it again.
                    me.SetTimePanel.Visibility = Visibility.Collapsed;

                    // Dropping the popup child makes OptionsTb_PreviewMouseLeftButtonDown rebuild
                    // the checkbox list for the new field on the next click, instead of showing
                    // the previous field's items.
                    if (me.OptionsPopup.Child != null)
                    {
                        me.OptionsPopup.Child = null;//exist popup options cannot translation
                    }
                }
            }));

        /// <summary>
        /// SelectedOptionNames uses keys from AdvancedFilterCommonData.Options. The callback edits
        /// OptionList by index, so it relies on Options and Options_Language being parallel lists
        /// of the same order and length. It compares the old and new lists as wholes. A list
        /// changed in place keeps the same reference and raises no callback, so the list must be
        /// replaced by a new instance for the callback to run.
        /// </summary>
        public static readonly DependencyProperty SelectedOptionNamesProperty = DependencyProperty.Register("SelectedOptionNames", typeof(List<string>), typeof(AdvancedFitlerOptionBar), new UIPropertyMetadata(null,
            delegate(DependencyObject sender, DependencyPropertyChangedEventArgs arg)
            {
                if (sender != null && sender is AdvancedFitlerOptionBar)
                {
                    AdvancedFitlerOptionBar me = sender as AdvancedFitlerOptionBar;
                    List<string> pastOptions = (List<string>)arg.OldValue;
                    List<string> currentOptions = (List<string>)arg.NewValue;
                    // Localized display names, aligned by index with Options. OptionList holds
                    // these display strings, not keys.
                    List<string> tempList = (from o in BaseE.AdvancedFilterCommonData.Options_Language select App.Message(o)).ToList();
                    // On first assignment, every field already in use is removed except this
                    // control's own, so the choices start without duplicates. currentOptions must
                    // not be null here.
                    if (pastOptions == null)//init
                    {
                        for (int i = 0; i < tempList.Count; i++)
                        {
                            if (currentOptions.Contains(BaseE.AdvancedFilterCommonData.Options[i]) && BaseE.AdvancedFilterCommonData.Options[i] != me.Option)
                            {
                                me.OptionList.Remove(tempList[i]);
                            }
                        }
                    }
                    else
                    {
                        // A field was added: only names new to the list are removed. Example: past
                        // [status, priority], current [status, priority, tag], Option "priority".
                        // Only the display name for tag is removed.
                        if (currentOptions.Count > pastOptions.Count)
                        {
                            for (int i = 0; i < tempList.Count; i++)
                            {
                                if (!pastOptions.Contains(BaseE.AdvancedFilterCommonData.Options[i]) && currentOptions.Contains(BaseE.AdvancedFilterCommonData.Options[i]) && BaseE.AdvancedFilterCommonData.Options[i] != me.Option)
                                {
                                    me.OptionList.Remove(tempList[i]);
                                }
                            }
                        }
                        else if (currentOptions.Count == pastOptions.Count)
                        {
                            // An equal count is treated as a swap. A newly used field is removed,
                            // and a field no longer used is appended back, guarded by Contains so
                            // it is not added twice. Re-added names go to the end, so OptionList
                            // order can drift from the order of Options.
                            for (int i = 0; i < tempList.Count; i++)
                            {
                                if (currentOptions.Contains(BaseE.AdvancedFilterCommonData.Options[i]) && !pastOptions.Contains(BaseE.AdvancedFilterCommonData.Options[i]) && BaseE.AdvancedFilterCommonData.Options[i] != me.Option)
                                {
                                    me.OptionList.Remove(tempList[i]);
                                }
                                if (pastOptions.Contains(BaseE.AdvancedFilterCommonData.Options[i]) && !currentOptions.Contains(BaseE.AdvancedFilterCommonData.Options[i]) && !me.OptionList.Contains(tempList[i]))
                                {
                                    me.OptionList.Add(tempList[i]);
                                }
                            }
                        }
                        else
                        {
                            // Fewer fields are in use, so each released field is appended back to
                            // the choices, skipping this control's own field.
                            for (int i = 0; i < tempList.Count; i++)
                            {
                                if (!currentOptions.Contains(BaseE.AdvancedFilterCommonData.Options[i]) && pastOptions.Contains(BaseE.AdvancedFilterCommonData.Options[i]) && BaseE.AdvancedFilterCommonData.Options[i] != me.Option)
                                {
                                    me.OptionList.Add(tempList[i]);
                                }
                            }
                        }
                    }
                }
            }));

        /// <summary>
        /// Defaults to true when no binding sets it.
        /// </summary>
        public static readonly DependencyProperty IsIncludeProperty = DependencyProperty.Register("IsInclude", typeof(bool), typeof(AdvancedFitlerOptionBar), new UIPropertyMetadata(true));

        /// <summary>
        /// Only the exact value "n:m" shows SetTimePanel. Every other value, including null,
        /// collapses it.
        /// </summary>
        public static readonly DependencyProperty DateTimeOptionProperty = DependencyProperty.Register("DateTimeOption", typeof(string), typeof(AdvancedFitlerOptionBar), new UIPropertyMetadata(null,
            delegate(DependencyObject sender, DependencyPropertyChangedEventArgs arg)
            {
                if (sender != null && sender is AdvancedFitlerOptionBar)
                {
                    AdvancedFitlerOptionBar me = sender as AdvancedFitlerOptionBar;
                    string qd = (string)arg.NewValue;

                    if (qd == "n:m")
                    {
                        me.SetTimePanel.Visibility = Visibility.Visible;
                    }
                    else
                    {
                        me.SetTimePanel.Visibility = Visibility.Collapsed;
                    }
                }
            }));

        public static readonly DependencyProperty OptionContentsProperty = DependencyProperty.Register("OptionContents", typeof(List<object>), typeof(AdvancedFitlerOptionBar), new UIPropertyMetadata(null));

        public static readonly DependencyProperty SelectedOptionContentsProperty = DependencyProperty.Register("SelectedOptionContents", typeof(List<object>), typeof(AdvancedFitlerOptionBar), new UIPropertyMetadata(null));

        public static readonly DependencyProperty SelectedContactsProperty = DependencyProperty.Register("SelectedContacts", typeof(List<object>), typeof(AdvancedFitlerOptionBar), new UIPropertyMetadata(null));

        /// <summary>
        /// No default value is given, so Contacts starts as null.
        /// </summary>
        public static readonly DependencyProperty ContactsProperty = DependencyProperty.Register("Contacts", typeof(List<object>), typeof(AdvancedFitlerOptionBar), new UIPropertyMetadata());

        public static readonly DependencyProperty SubCommandProperty = DependencyProperty.Register("SubCommand", typeof(ICommand), typeof(AdvancedFitlerOptionBar), new UIPropertyMetadata(null));

        public static readonly DependencyProperty OptionCountProperty = DependencyProperty.Register("OptionCount", typeof(int), typeof(AdvancedFitlerOptionBar), new UIPropertyMetadata(default(int)));

        public static readonly DependencyProperty RemoveCommandProperty = DependencyProperty.Register("RemoveCommand", typeof(ICommand), typeof(AdvancedFitlerOptionBar), new UIPropertyMetadata(null));

        public static readonly DependencyProperty ChangeSelectedOptionProperty = DependencyProperty.Register("ChangeSelectedOption", typeof(ICommand), typeof(AdvancedFitlerOptionBar), new UIPropertyMetadata(null));

        /// <summary>
        /// Display names offered for Option. It is built once in InitData, then pruned or refilled
        /// by the SelectedOptionNames callback. Because it is an ObservableCollection, its Add and
        /// Remove calls update a bound list.
        /// </summary>
        public ObservableCollection<string> OptionList { get; set; }

        public List<string> InOrExcludeList { get; set; }

        public List<string> DateTimeOptionList { get; set; }

        /// <summary>
        /// Checkbox entries for the options popup. setPopupMultiOptions replaces the list, and
        /// CheckedOptionCommand reads it to rebuild the stored choices.
        /// </summary>
        public List<MultiOption> MultiOptionList { get; set; }

        public List<string> ContactList { get; set; }

        /// <summary>
        /// Created in InitData and given to every MultiOption as its CheckedCommand.
        /// </summary>
        public ICommand CheckedOptionCommand { get; private set; }

        /// <summary>
        /// Passed to ContactsControl inside a Tuple together with the email list.
        /// </summary>
        public ICommand ContactsClickCommand { get; private set; }

        public string Option
        {
            get { return (string)GetValue(OptionProperty); }
            set { SetValue(OptionProperty, value); }
        }

        public List<string> SelectedOptionNames
        {
            get { return (List<string>)GetValue(SelectedOptionNamesProperty); }
            set { SetValue(SelectedOptionNamesProperty, value); }
        }

        public bool IsInclude
        {
            get { return (bool)GetValue(IsIncludeProperty); }
            set { SetValue(IsIncludeProperty, value); }
        }

        public string DateTimeOption
        {
            get { return (string)GetValue(DateTimeOptionProperty); }
            set { SetValue(DateTimeOptionProperty, value); }
        }

        public List<object> OptionContents
        {
            get { return (List<object>)GetValue(OptionContentsProperty); }
            set { SetValue(OptionContentsProperty, value); }
        }

        public List<object> SelectedOptionContents
        {
            get { return (List<object>)GetValue(SelectedOptionContentsProperty); }
            set { SetValue(SelectedOptionContentsProperty, value); }
        }

        public List<object> SelectedContacts
        {
            get { return (List<object>)GetValue(SelectedContactsProperty); }
            set { SetValue(SelectedContactsProperty, value); }
        }

        public List<object> Contacts
        {
            get { return (List<object>)GetValue(ContactsProperty); }
            set { SetValue(ContactsProperty, value); }
        }

        public ICommand SubCommand
        {
            get { return (ICommand)GetValue(SubCommandProperty); }
            set { SetValue(SubCommandProperty, value); }
        }

        public int OptionCount
        {
            get { return (int)GetValue(OptionCountProperty); }
            set { SetValue(OptionCountProperty, value); }
        }

        public ICommand RemoveCommand
        {
            get { return (ICommand)GetValue(RemoveCommandProperty); }
            set { SetValue(RemoveCommandProperty, value); }
        }

        public ICommand ChangeSelectedOption
        {
            get { return (ICommand)GetValue(ChangeSelectedOptionProperty); }
            set { SetValue(ChangeSelectedOptionProperty, value); }
        }

        /// <summary>
        /// InitData runs before InitializeComponent, so the lists and commands already exist when
        /// the markup loads and binds to them.
        /// </summary>
        public AdvancedFitlerOptionBar()
        {
            InitData();
            InitializeComponent();
        }

        private void InitData()
        {
            // Every field is offered at first. The SelectedOptionNames callback later removes the
            // ones in use.
            List<string> tempList = (from option in BaseE.AdvancedFilterCommonData.Options_Language select App.Message(option)).ToList();
            OptionList = new ObservableCollection<string>(tempList);

            InOrExcludeList = (from clude in BaseE.AdvancedFilterCommonData.InOrExclude_Language select App.Message(clude)).ToList();

            DateTimeOptionList = (from time in BaseE.AdvancedFilterCommonData.FinderTime_Language select App.Message(time)).ToList();

            // Runs on each checkbox toggle. It replaces AdvancedFilterOption.Options with a fresh
            // list built from all checked entries, not only the toggled one. Without an
            // AdvancedFilterOption as DataContext it does nothing.
            this.CheckedOptionCommand = new RelayCommand(() =>
            {
                AdvancedFilterOption currentData = this.DataContext as AdvancedFilterOption;
                if (currentData != null)
                {
                    List<string> newOptions = new List<string>();
                    foreach (MultiOption mOption in (from p in this.MultiOptionList where p.IsChecked select p))
                    {
                        // Status and priority show localized names but store fixed keys. Any name
                        // that is not Completed maps to "uncompleted". Example: with both boxes
                        // checked, Options becomes [completed, uncompleted].
                        if (currentData.Option == "status")
                        {
                            string completed = App.Message("Advanced_Status_Completed");
                            string uncompleted = App.Message("Advanced_Status_Uncompleted");
                            if (mOption.Name == completed)
                            {
                                newOptions.Add("completed");
                            }
                            else
                            {
                                newOptions.Add("uncompleted");
                            }
                        }
                        else if (currentData.Option == "priority")
                        {
                            string none = App.Message("Advanced_Priority_None");
                            string low = App.Message("Advanced_Priority_Low");
                            string medium = App.Message("Advanced_Priority_Medium");
                            string high = App.Message("Advanced_Priority_High");
                            // Priority uses the same mapping, with "high" as the result for any
                            // name that is not none, low or medium.
                            if (mOption.Name == none)
                            {
                                newOptions.Add("none");
                            }
                            else if (mOption.Name == low)
                            {
                                newOptions.Add("low");
                            }
                            else if (mOption.Name == medium)
                            {
                                newOptions.Add("medium");
                            }
                            else
                            {
                                newOptions.Add("high");
                            }
                        }
                        else
                        {
                            // Context, project and tag store the shown name as it is, including
                            // the localized None entry.
                            newOptions.Add(mOption.Name);
                        }
                    }
                    currentData.Options = newOptions;
                }
            });

            // Receives the clicked email from the contacts popup and adds it to the filter data.
            // Without an AdvancedFilterOption as DataContext the click is ignored.
            this.ContactsClickCommand = new RelayCommand<string>(
                (email) =>
                {
                    AdvancedFilterOption currentData = this.DataContext as AdvancedFilterOption;
                    if (currentData != null)
                    {
                        currentData.AddContact(email);
                    }
                });
        }

        /// <summary>
        /// Builds MultiOptionList for the current field and marks an entry checked when its key or
        /// name is already in data.Options. For a field outside the five list fields, the previous
        /// MultiOptionList stays in place.
        /// </summary>
        private void setPopupMultiOptions()
        {
            AdvancedFilterOption data = this.DataContext as AdvancedFilterOption;
            // Compares lower-cased strings, so "Completed" stored in data.Options still checks the
            // completed entry. A null Options list means nothing is checked.
            Func<string, bool> isChecked = (string name) =>
                {
                    if (data.Options == null)
                    {
                        return false;
                    }
                    foreach (string p in data.Options)
                    {
                        if (p.ToLower() == name.ToLower())
                        {
                            return true;
                        }
                    }
                    return false;
                };

            // data is used only through isChecked, and isChecked is called only inside this
            // branch.
            if (data != null)
            {
                if (data.Option == "status")
                {
                    this.MultiOptionList = new List<MultiOption>()
                    {
                        new MultiOption(){ IsChecked=isChecked("completed"),Name=App.Message("Advanced_Status_Completed"),CheckedCommand=this.CheckedOptionCommand},
                        new MultiOption(){IsChecked=isChecked("uncompleted"),Name=App.Message("Advanced_Status_Uncompleted"),CheckedCommand=this.CheckedOptionCommand}
                    };
                }
                else if (data.Option == "priority")
                {
                    this.MultiOptionList = new List<MultiOption>()
                    {
                        new MultiOption(){IsChecked=isChecked("none"),Name=App.Message("Advanced_Priority_None"),CheckedCommand=this.CheckedOptionCommand},
                        new MultiOption(){IsChecked=isChecked("low"),Name=App.Message("Advanced_Priority_Low"),CheckedCommand=this.CheckedOptionCommand},
                        new MultiOption(){IsChecked=isChecked("medium"),Name=App.Message("Advanced_Priority_Medium"),CheckedCommand=this.CheckedOptionCommand},
                        new MultiOption(){IsChecked=isChecked("high"),Name=App.Message("Advanced_Priority_High"),CheckedCommand=this.CheckedOptionCommand}
                    };
                }
                else if (data.Option == "context")
                {
                    // Context names are read from Service each time the popup content is rebuilt,
                    // so newly added contexts appear after the next field change.
                    var contexts = Service.GetAllLiveContexts();
                    this.MultiOptionList = new List<MultiOption>();
                    // The localized None entry comes first. It is matched by the same localized
                    // text that CheckedOptionCommand stores for it.
                    this.MultiOptionList.Add(new MultiOption() { IsChecked = isChecked(App.Message("None")), Name = App.Message("None"), CheckedCommand = this.CheckedOptionCommand });
                    foreach (var context in contexts)
                    {
                        this.MultiOptionList.Add(new MultiOption() { IsChecked = isChecked(context.Name), Name = context.Name, CheckedCommand = this.CheckedOptionCommand });
                    }
                }
                else if (data.Option == "project")
                {
                    // Projects are listed by Title, and that title is what gets stored when
                    // checked.
                    var projects = Service.GetAllLiveProjects();
                    this.MultiOptionList = new List<MultiOption>();
                    this.MultiOptionList.Add(new MultiOption() { IsChecked = isChecked(App.Message("None")), Name = App.Message("None"), CheckedCommand = this.CheckedOptionCommand });
                    foreach (var project in projects)
                    {
                        this.MultiOptionList.Add(new MultiOption() { IsChecked = isChecked(project.Title), Name = project.Title, CheckedCommand = this.CheckedOptionCommand });
                    }
                }
                else if (data.Option == "tag")
                {
                    // Tags follow the same pattern as contexts: a None entry first, then each tag
                    // name.
                    var tags = Service.GetTags();
                    this.MultiOptionList = new List<MultiOption>();
                    this.MultiOptionList.Add(new MultiOption() { IsChecked = isChecked(App.Message("None")), Name = App.Message("None"), CheckedCommand = this.CheckedOptionCommand });
                    foreach (var tag in tags)
                    {
                        this.MultiOptionList.Add(new MultiOption() { IsChecked = isChecked(tag.Name), Name = tag.Name, CheckedCommand = this.CheckedOptionCommand });
                    }
                }
            }
        }

        /// <summary>
        /// Moves the caret to the end after every text change, so it sits after the last contact.
        /// </summary>
        private void ContactTb_TextChanged(object sender, TextChangedEventArgs e)
        {
            ContactTb.CaretIndex = ContactTb.Text.Length;
        }

        /// <summary>
        /// Closes as soon as the pointer leaves. A later click reopens the same cached child.
        /// </summary>
        private void OptionsPopup_MouseLeave(object sender, MouseEventArgs e)
        {
            this.OptionsPopup.IsOpen = false;
        }

        private void ContactPopup_MouseLeave(object sender, MouseEventArgs e)
        {
            this.ContactPopup.IsOpen = false;
        }

        /// <summary>
        /// The popup content is created only when Child is null, which happens on first use and
        /// after each Option change. setPopupMultiOptions must run before DataContext is set, so
        /// OptionsControl receives the freshly built list.
        /// </summary>
        private void OptionsTb_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (this.OptionsPopup.Child == null)
            {
                OptionsControl opc = new OptionsControl();
                setPopupMultiOptions();
                opc.DataContext = MultiOptionList;
                this.OptionsPopup.Child = opc;
            }
            this.OptionsPopup.IsOpen = true;
        }

        private void ContactTb_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Emails are read from Service.GetAllPassedContacts only on first open. This class
            // never clears ContactPopup.Child, so later opens show the same emails. The Tuple
            // gives ContactsControl both the emails and the command to run on a click.
            if (this.ContactPopup.Child == null)
            {
                ContactsControl contactsC = new ContactsControl();
                var contacts = Service.GetAllPassedContacts();
                List<string> emails = (from contact in contacts select contact.Email).ToList();
                contactsC.DataContext = new Tuple<List<string>, ICommand>(emails, this.ContactsClickCommand);
                this.ContactPopup.Child = contactsC;
            }
            this.ContactPopup.IsOpen = true;
        }

        private void ContactTb_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // Backspace removes the last contact when there is at least one. With no contacts the
            // method returns early, so that Backspace is left unhandled.
            if (e.Key == Key.Back)
            {
                AdvancedFilterOption currentData = this.DataContext as AdvancedFilterOption;
                if (currentData != null)
                {
                    if (currentData.Contacts.Count < 1)
                    {
                        return;
                    }
                    currentData.RemoverLastContact();
                }
            }
            // Every other key, and Backspace after a removal, is marked handled. Typing therefore
            // never edits the box directly; its text changes only through the filter data.
            e.Handled = true;
        }

        /// <summary>
        /// Blocks any input that AreAllValidNumericChars rejects.
        /// </summary>
        private void StartTb_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            e.Handled = !AreAllValidNumericChars(e.Text);
            base.OnPreviewTextInput(e);
        }

        /// <summary>
        /// Returns true when the whole input equals one of the current culture's number, currency
        /// or percent symbols. Otherwise it returns true only when every character is a digit.
        /// Examples under en-US: "12" is true, "," is true, "1,2" is false, "-" is true. An empty
        /// string passes because the loop never runs. Char.IsDigit also accepts other Unicode
        /// decimal digits.
        /// </summary>
        private bool AreAllValidNumericChars(string str)
        {
            bool ret = true;

            if (str == NumberFormatInfo.CurrentInfo.CurrencyDecimalSeparator ||
                str == NumberFormatInfo.CurrentInfo.CurrencyGroupSeparator ||
                str == NumberFormatInfo.CurrentInfo.CurrencySymbol ||
                str == NumberFormatInfo.CurrentInfo.NegativeInfinitySymbol ||
                str == NumberFormatInfo.CurrentInfo.NegativeSign ||
                str == NumberFormatInfo.CurrentInfo.NumberDecimalSeparator ||
                str == NumberFormatInfo.CurrentInfo.NumberGroupSeparator ||
                str == NumberFormatInfo.CurrentInfo.PercentDecimalSeparator ||
                str == NumberFormatInfo.CurrentInfo.PercentGroupSeparator ||
                str == NumberFormatInfo.CurrentInfo.PercentSymbol ||
                str == NumberFormatInfo.CurrentInfo.PerMilleSymbol ||
                str == NumberFormatInfo.CurrentInfo.PositiveInfinitySymbol ||
                str == NumberFormatInfo.CurrentInfo.PositiveSign)
            {
                return ret;
            }

            int charLength = str.Length;//bugfix:paste string.because paste will work onTextChanged,so have to use <Length>.
            for (int i = 0; i < charLength; ++i)
            {
                char ch = str[i];
                // A single non-digit makes the result false, but the loop still checks the
                // remaining characters.
                ret &= Char.IsDigit(ch);
            }
            return ret;
        }
    }

    /// <summary>
    /// Turns an int count into a visibility. 0 or 1 gives Hidden, which keeps the layout space, and
    /// 2 or more gives Visible. The bound value must be a boxed int, or the cast throws.
    /// </summary>
    public class Int32ToVisiblityConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            int count = (int)value;
            return count <= 1 ? Visibility.Hidden : Visibility.Visible;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Converting back throws, so the converter is usable only in one-way bindings.
            throw new NotImplementedException();
        }
    }

    /// <summary>
    /// One checkbox entry in the options popup. Each setter raises PropertyChanged only when the
    /// value actually changes, so assigning the same value again leaves bindings untouched.
    /// </summary>
    public class MultiOption : INotifyPropertyChanged
    {
        private bool _isChecked;
        private string _name;
        private ICommand _checkedCommand;

        public bool IsChecked
        {
            get
            {
                return this._isChecked;
            }
            set
            {
                if (this._isChecked != value)
                {
                    this._isChecked = value;
                    OnPropertyChanged("IsChecked");
                }
            }
        }

        public string Name
        {
            get
            {
                return this._name;
            }
            set
            {
                if (this._name != value)
                {
                    this._name = value;
                    OnPropertyChanged("Name");
                }
            }
        }

        public ICommand CheckedCommand
        {
            get
            {
                return this._checkedCommand;
            }
            set
            {
                if (this._checkedCommand != value)
                {
                    this._checkedCommand = value;
                    OnPropertyChanged("CheckedCommand");
                }
            }
        }

        private void OnPropertyChanged(string propertyName)
        {
            // Checks for subscribers first, because invoking a null delegate when no handler is
            // attached would throw.
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;
    }
}
