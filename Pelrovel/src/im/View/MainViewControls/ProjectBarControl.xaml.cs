/*
 * Displays one task as a bar whose every visible value is a dependency property of the control.
 * The instance constructor binds each property, with this control as source, onto a named element
 * from the XAML, so setting a property updates that element. Priority passes through a nested
 * converter to the bar's background brush, and the show flags pass through
 * BooleanToVisibilityConverter to show or collapse the start, context and end elements. A
 * double-click command registered for the whole class toggles between the note text box and the
 * note icon, and is enabled only while Note holds text. Changing Note refreshes the icon and
 * raises the bubbling NoteUpdated routed event, and changing Title collapses the note box again.
 */
using System;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media;
using Pelrovel.DataAccess;
using System.Windows.Input;

namespace Pelrovel.im.View.MainViewControls
{
    /// <summary>
    /// ProjectBarControl.xaml 的交互逻辑
    /// </summary>
    public partial class ProjectBarControl
    {
        #region dependency properties
        /// <summary>
        /// The keys are registered once in the static constructor, and the CLR properties further
        /// down only wrap GetValue and SetValue on them, so bindings and styles work through these
        /// fields.
        /// </summary>
        public static readonly DependencyProperty PriorityProperty;
        public static readonly DependencyProperty TitleProperty;
        public static readonly DependencyProperty NoteProperty;
        public static readonly DependencyProperty NoteVisibilityProperty;
        public static readonly DependencyProperty StartAtStringProperty;
        public static readonly DependencyProperty ContextNameProperty;
        public static readonly DependencyProperty TagsProperty;
        public static readonly DependencyProperty EndAtStringProperty;
        public static readonly DependencyProperty IsShowStartAtProperty;
        public static readonly DependencyProperty IsShowContextProperty;
        public static readonly DependencyProperty IsShowEndAtProperty;
        public static readonly DependencyProperty StartAtColorProperty;
        public static readonly DependencyProperty EndAtColorProperty;
        public static readonly DependencyProperty CompleteTaskCommandProperty;
        public static readonly DependencyProperty TaskProperty;
        public static readonly RoutedEvent NoteUpdatedEvent;
        /// <summary>
        /// SetCommands ties this command to a left double-click on any ProjectBarControl.
        /// </summary>
        public static readonly RoutedUICommand ShowNoteCommand;
        #endregion
        #region constructor method
        /// <summary>
        /// Initializes a new instance of ProjectBarControl class.
        /// </summary>
        static ProjectBarControl()
        {
            // Defaults are 0 priority, empty strings, false show flags, black brushes and null
            // tags, command and task; only the Title and Note registrations attach change
            // callbacks.
            PriorityProperty = DependencyProperty.Register("Priority", typeof(int), typeof(ProjectBarControl), new UIPropertyMetadata(0));
            TitleProperty = DependencyProperty.Register("Title", typeof(string), typeof(ProjectBarControl), new UIPropertyMetadata(string.Empty, TitlePropertyChangedCallback));
            NoteProperty = DependencyProperty.Register("Note", typeof(string), typeof(ProjectBarControl), new UIPropertyMetadata(string.Empty, NotePropertyChangedCallback));
            NoteVisibilityProperty = DependencyProperty.Register("NoteVisibility", typeof(bool), typeof(ProjectBarControl), new UIPropertyMetadata(false));
            StartAtStringProperty = DependencyProperty.Register("StartAtString", typeof(string), typeof(ProjectBarControl), new UIPropertyMetadata(string.Empty));
            ContextNameProperty = DependencyProperty.Register("ContextName", typeof(string), typeof(ProjectBarControl), new UIPropertyMetadata(string.Empty));
            // The null default leaves TagItems empty until a collection is assigned; because
            // ItemsControl watches an ObservableCollection, adding or removing tags in the
            // assigned collection updates the list without reassigning Tags.
            TagsProperty = DependencyProperty.Register("Tags", typeof(ObservableCollection<string>), typeof(ProjectBarControl), new UIPropertyMetadata(null));
            EndAtStringProperty = DependencyProperty.Register("EndAtString", typeof(string), typeof(ProjectBarControl), new UIPropertyMetadata(string.Empty));
            IsShowStartAtProperty = DependencyProperty.Register("IsShowStartAt", typeof(bool), typeof(ProjectBarControl), new UIPropertyMetadata(false));
            IsShowContextProperty = DependencyProperty.Register("IsShowContext", typeof(bool), typeof(ProjectBarControl), new UIPropertyMetadata(false));
            IsShowEndAtProperty = DependencyProperty.Register("IsShowEndAt", typeof(bool), typeof(ProjectBarControl), new UIPropertyMetadata(false));
            // Brushes.Black is frozen, so this one brush instance serves as the default for every
            // control without being modified.
            StartAtColorProperty = DependencyProperty.Register("StartAtColor", typeof(SolidColorBrush), typeof(ProjectBarControl), new UIPropertyMetadata(Brushes.Black));
            EndAtColorProperty = DependencyProperty.Register("EndAtColor", typeof(SolidColorBrush), typeof(ProjectBarControl), new UIPropertyMetadata(Brushes.Black));
            CompleteTaskCommandProperty = DependencyProperty.Register("CompleteTaskCommand", typeof(ICommand), typeof(ProjectBarControl), new UIPropertyMetadata(null));
            TaskProperty=DependencyProperty.Register("Task",typeof(Task),typeof(ProjectBarControl),new UIPropertyMetadata(null));
            // With the bubble strategy the event travels from the bar up through its ancestors, so
            // a parent can handle NoteUpdated for many bars with one handler that receives the old
            // and new note.
            NoteUpdatedEvent=EventManager.RegisterRoutedEvent("NoteUpdated",RoutingStrategy.Bubble,typeof(RoutedPropertyChangedEventHandler<string>),typeof(ProjectBarControl));
            ShowNoteCommand=new RoutedUICommand("ShowNote","ShowNote",typeof(ProjectBarControl));
            // Must come after ShowNoteCommand is assigned, because the command and input bindings
            // capture the field's current value, which would still be null earlier in this
            // constructor.
            SetCommands();

        }
        /// <summary>
        /// Initializes a new instance of the ProjectBarControl class.
        /// </summary>
        public ProjectBarControl ()
        {
            // Creates the named elements (PriorityItem, titleTb, noteTb and the rest) that
            // SetBinding attaches to, so it has to run first.
            InitializeComponent();
            SetBinding();
        }
        #endregion
        #region command method
        /// <summary>
        /// Registers per type, not per instance: every ProjectBarControl gets the ShowNote handlers
        /// and the double-click gesture, and the handlers receive the clicked control as sender.
        /// </summary>
        private static void SetCommands()
        {
            var commandBinding=new CommandBinding(ShowNoteCommand,ExecuteShowNote,CanExecuteShowNote);
            CommandManager.RegisterClassCommandBinding(typeof(ProjectBarControl),commandBinding);
            // A left double-click raises ShowNoteCommand, which runs only when CanExecuteShowNote
            // allows it.
            var inputBinding=new InputBinding(ShowNoteCommand,new MouseGesture(MouseAction.LeftDoubleClick));
            CommandManager.RegisterClassInputBinding(typeof(ProjectBarControl),inputBinding);
        }
        private static void ExecuteShowNote(object sender, ExecutedRoutedEventArgs arg)
        {
            // The cast and null check keep ShowNote from running for any sender that is not a
            // ProjectBarControl.
            var projectBar = sender as ProjectBarControl;
            if (projectBar != null)
            {
                projectBar.ShowNote();
            }
        }
        private static void CanExecuteShowNote(object sender,CanExecuteRoutedEventArgs arg)
        {
            var projectBar = sender as ProjectBarControl;
            // A null or empty Note disables the command, so double-clicking a bar with no note
            // leaves the box and the icon unchanged.
            arg.CanExecute = !string.IsNullOrEmpty(projectBar.Note);
        }
        /// <summary>
        /// Switches between two states: box visible with icon collapsed, or box collapsed with icon
        /// visible. Any non-Visible state of noteTb, including Hidden, counts as hidden and
        /// switches to showing the box.
        /// </summary>
        private void ShowNote()
        {
            if (this.noteTb.Visibility == Visibility.Visible)
            {
                this.noteTb.Visibility = Visibility.Collapsed;
                this.NoteImg.Visibility = Visibility.Visible;
            }
            else
            {
                this.noteTb.Visibility = Visibility.Visible;
                this.NoteImg.Visibility = Visibility.Collapsed;
            }
        }
        #endregion
        #region private method

        /// <summary>
        /// Each binding takes this control as Source and one dependency property as Path. Every
        /// element follows its property from then on, and the bindings are created once per
        /// instance.
        /// </summary>
        private void SetBinding()
        {
            #region PriorityProperty Binding

            // Priority sets the bar's background through PriorityToXamlConverter; for example,
            // Priority 2 yields a brush of RGB (32,124,194).
            var border_BackgroundPropertyBinding=new Binding()
                                                     {
                                                         Source = this,
                                                         Path = new PropertyPath(PriorityProperty),
                                                         Mode = BindingMode.OneWay,
                                                         Converter=new PriorityToXamlConverter()
                                                     };
            this.PriorityItem.SetBinding(Border.BackgroundProperty,border_BackgroundPropertyBinding);
            #endregion
            #region TitleProperty Binding

            var titleTb_TextBindingProperty=new Binding()
                                                {
                                                    Source = this,
                                                    Path = new PropertyPath(TitleProperty),
                                                    Mode = BindingMode.OneWay
                                                };
            this.titleTb.SetBinding(TextBlock.TextProperty,titleTb_TextBindingProperty);

            #endregion
            #region NoteProperty Binding

            // Because this binding is OneWay, text typed into noteTb does not flow back into Note
            // and does not raise NoteUpdated.
            var noteTb_TextBindingProperty=new Binding()
                                               {
                                                   Source = this,
                                                   Path = new PropertyPath(NoteProperty),
                                                   Mode = BindingMode.OneWay
                                               };
            // Because this binding is TwoWay, the direct writes to noteTb.Visibility in ShowNote
            // and in TitlePropertyChangedCallback go back through the converter into
            // NoteVisibility (Visible becomes true, Collapsed becomes false) and the binding stays
            // in place.
            var noteTb_VisibiltyBindingProperty=new Binding()
                                                    {
                                                        Source = this,
                                                        Path = new PropertyPath(NoteVisibilityProperty),
                                                        Mode = BindingMode.TwoWay,
                                                        Converter=new BooleanToVisibilityConverter()
                                                    };
            this.noteTb.SetBinding(TextBox.TextProperty,noteTb_TextBindingProperty);
            this.noteTb.SetBinding(UIElement.VisibilityProperty,noteTb_VisibiltyBindingProperty);

            #endregion
            #region StartAtStringProperty Binding

            // The pass-through converter displays StartAtString exactly as given, and its throwing
            // ConvertBack is never reached on a OneWay binding.
            var startAtTb_TextBindingProperty=new Binding()
                                                  {
                                                      Source = this,
                                                      Path = new PropertyPath(StartAtStringProperty),
                                                      Mode = BindingMode.OneWay,
                                                      Converter=new DebugConverter()
                                                  };
            this.startAtTb.SetBinding(TextBlock.TextProperty,startAtTb_TextBindingProperty);

            #endregion
            #region ContextNameProperty Binding

            var contextTb_TextBindingProperty=new Binding()
                                                  {
                                                      Source = this,
                                                      Path = new PropertyPath(ContextNameProperty),
                                                      Mode = BindingMode.OneWay
                                                  };
            this.contextTb.SetBinding(TextBlock.TextProperty,contextTb_TextBindingProperty);
            #endregion
            #region TagsProperty Binding

            var TagItems_ItemsSourceBindingProperty=new Binding()
                                                        {
                                                            Source = this,
                                                            Path = new PropertyPath(TagsProperty),
                                                            Mode = BindingMode.OneWay
                                                        };
            this.TagItems.SetBinding(ItemsControl.ItemsSourceProperty,TagItems_ItemsSourceBindingProperty);
            #endregion
            #region EndAtStringProperty Binding

            var endAtTb_TextBindingProperty=new Binding()
                                                {
                                                    Source = this,
                                                    Path = new PropertyPath(EndAtStringProperty),
                                                    Mode = BindingMode.OneWay
                                                };
            this.endAtTb.SetBinding(TextBlock.TextProperty,endAtTb_TextBindingProperty);
            #endregion
            #region IsShowStartAtProperty Binding

            // With no Mode set, the binding takes the Visibility property's default mode, OneWay;
            // false maps to Collapsed, which removes the element from layout instead of only
            // hiding it.
            var startAtTb_VisibltyBindingProperty=new Binding()
                                                      {
                                                          Source = this,
                                                          Path = new PropertyPath(IsShowStartAtProperty),
                                                          Converter=new BooleanToVisibilityConverter()
                                                      };
            this.startAtTb.SetBinding(TextBlock.VisibilityProperty,startAtTb_VisibltyBindingProperty);

            #endregion
            #region IsShowContextProperty Binding

            var contextTb_VisibltyBindingProperty=new Binding()
                                                      {
                                                          Source = this,
                                                          Path = new PropertyPath(IsShowContextProperty),
                                                          Converter=new BooleanToVisibilityConverter()
                                                      };
            this.contextTb.SetBinding(TextBlock.VisibilityProperty,contextTb_VisibltyBindingProperty);
            #endregion
            #region IsShowEndAtProperty Binding

            // One Binding object serves both elements; each SetBinding call creates its own
            // expression, so the end-date text and its image appear and disappear together.
            var binding = new Binding()
                              {
                                  Source = this,
                                  Path = new PropertyPath(IsShowEndAtProperty),
                                  Converter = new BooleanToVisibilityConverter(),
                                  Mode = BindingMode.OneWay
                              };
            this.endAtTb.SetBinding(TextBlock.VisibilityProperty,binding);
            this.endAtImg.SetBinding(Image.VisibilityProperty,binding);
            

            #endregion
            #region StartAtColorProperty Binding

            // Only the start and end texts get color bindings; endAtImg gets only the visibility
            // binding above.
            var startAtTb_ForegroundBindingProperty=new Binding()
                                                        {
                                                            Source = this,
                                                            Path = new PropertyPath(StartAtColorProperty),
                                                            Mode = BindingMode.OneWay
                                                        };
            this.startAtTb.SetBinding(TextBlock.ForegroundProperty,startAtTb_ForegroundBindingProperty);

            #endregion
            #region EndAtColorProperty Binding

            var endAtTb_ForegroundBindingProperty=new Binding()
                                                      {
                                                          Source = this,
                                                          Path = new PropertyPath(EndAtColorProperty),
                                                          Mode = BindingMode.OneWay
                                                      };
            this.endAtTb.SetBinding(TextBlock.ForegroundProperty,endAtTb_ForegroundBindingProperty);
            #endregion
        }

        #region change back conditon

        /// <summary>
        /// Maps the integer priority to a new background brush: 0 gives RGB(238,238,238), 1 gives
        /// (133,195,242), 2 gives (32,124,194), and every other value, such as 3, 7 or -1, falls
        /// through to (192,83,24).
        /// </summary>
        public class PriorityToXamlConverter:IValueConverter
        {
            public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
            {
                // Unboxes directly: the source is the int Priority property, so value arrives as a
                // boxed int, and any other type would throw InvalidCastException.
                var con = (int)value;
                if (con==0)
                {
                    return new SolidColorBrush(Color.FromRgb(238,238,238));
                }
                if (con==1)
                {
                    return new SolidColorBrush(Color.FromRgb(133,195,242));
                }
                if (con==2)
                {
                    return new SolidColorBrush(Color.FromRgb(32,124,194));
                }
                return new SolidColorBrush(Color.FromRgb(192,83,24));
            }

            public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
            {
                return null;
            }
        }

        /// <summary>
        /// Convert returns the value unchanged and ConvertBack throws NotSupportedException, so
        /// this converter fits only OneWay bindings.
        /// </summary>
        public class DebugConverter:System.Windows.Data.IValueConverter
        {
            #region Implementation of IValueConverter

            public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
            {
                return value;
            }

            public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
            {
                throw new NotSupportedException();
            }

            #endregion
        }
        #endregion
        #endregion
        #region properties
        #region Priority
        /// <summary>
        /// Gets or sets the Priority.
        /// </summary>
        [System.ComponentModel.Description("获取或者设置当前任务的权限")]
        public int Priority
        {
            // Like every wrapper below, this accessor only calls GetValue or SetValue; bindings,
            // styles and XAML set the dependency property directly and skip it, so reactions to
            // changes live in the registered callbacks instead.
            get { return (int)GetValue(PriorityProperty); }
            set { SetValue(PriorityProperty, value); }
        }

        #endregion
        #region Title
        /// <summary>
        /// Gets or sets the Title.
        /// </summary>
        [System.ComponentModel.Description("设置或者获取当前任务的标题")]
        public string Title
        {
            get { return (string)GetValue(TitleProperty); }
            set { SetValue(TitleProperty, value); }
        }
        /// <summary>
        /// Runs only when Title actually changes. It collapses the note box, which also sets
        /// NoteVisibility to false through the TwoWay binding, and shows the icon only if Note has
        /// text. If Title is set before Note, the icon reflects the old Note until
        /// NotePropertyChangedCallback corrects it.
        /// </summary>
        private static void TitlePropertyChangedCallback(DependencyObject sender,DependencyPropertyChangedEventArgs arg)
        {
            if (sender != null&&sender is ProjectBarControl)
            {
                var projectBarControl = sender as ProjectBarControl;
                projectBarControl.noteTb.Visibility = Visibility.Collapsed;
                projectBarControl.NoteImg.Visibility = string.IsNullOrEmpty(projectBarControl.Note) ? Visibility.Collapsed : Visibility.Visible;
            }
        }
        #endregion
        #region Note
        /// <summary>
        /// Gets or sets the Note.
        /// </summary>
        [System.ComponentModel.Description("设置或者获取当前任务的备注")]
        public string Note
        {
            get { return (string)GetValue(NoteProperty); }
            set { SetValue(NoteProperty, value); }
        }
        /// <summary>
        /// Runs only when Note changes, including a change to null or empty, and passes both
        /// strings on so OnNoteUpdated can refresh the icon and raise the event.
        /// </summary>
        private static void NotePropertyChangedCallback(DependencyObject sender, DependencyPropertyChangedEventArgs arg)
        {
            if (sender != null && sender is ProjectBarControl)
            {
                var projectBarControl = sender as ProjectBarControl;
                projectBarControl.OnNoteUpdated(((string) arg.OldValue), ((string) arg.NewValue));
            }
        }
        #endregion
        #region NoteVisibility
        /// <summary>
        /// Gets or sets the NoteVisibility.
        /// </summary>
        [System.ComponentModel.Description("设置或者获取当前任务的备注是否显示")]
        public bool NoteVisibility
        {
            // The TwoWay binding keeps this in step with noteTb.Visibility both ways: setting it
            // to false collapses the box, and ShowNote or a Title change writes the box's state
            // back here.
            get { return (bool)GetValue(NoteVisibilityProperty); }
            set { SetValue(NoteVisibilityProperty, value); }
        }
        #endregion
        #region StartAtString
        /// <summary>
        /// Gets or sets the StartAtString.
        /// </summary>
        [System.ComponentModel.Description("设置或者获取当前任务的开始时间")]
        public string StartAtString
        {
            get { return (string)GetValue(StartAtStringProperty); }
            set { SetValue(StartAtStringProperty, value); }
        }
        #endregion
        #region ContextName
        /// <summary>
        /// Gets or sets the ContextName.
        /// </summary>
        [System.ComponentModel.Description("设置或者获取当前任务的情景名称")]
        public string ContextName
        {
            get { return (string)GetValue(ContextNameProperty); }
            set { SetValue(ContextNameProperty, value); }
        }
        #endregion
        #region Tags
        /// <summary>
        /// Gets or sets the Tags.
        /// </summary>
        [System.ComponentModel.Description("设置或者获取当前任务的所有标签")]
        public ObservableCollection<string> Tags
        {
            get { return (ObservableCollection<string>)GetValue(TagsProperty); }
            set { SetValue(TagsProperty, value); }
        }
        #endregion
        #region EndAtString
        /// <summary>
        /// Gets or sets the EndAtString.
        /// </summary>
        [System.ComponentModel.Description("设置或者获取当前任务的结束时间")]
        public string EndAtString
        {
            get { return (string)GetValue(EndAtStringProperty); }
            set { SetValue(EndAtStringProperty, value); }
        }
        #endregion
        #region IsShowStartAt
        /// <summary>
        /// Gets or sets the IsShowStartAt.
        /// </summary>
        [System.ComponentModel.Description("设置或者获取当前任务开始时间的显示状态")]
        public bool IsShowStartAt
        {
            get { return (bool)GetValue(IsShowStartAtProperty); }
            set { SetValue(IsShowStartAtProperty, value); }
        }
        #endregion
        #region IsShowContext
        /// <summary>
        /// Gets or sets the IsShowContext.
        /// </summary>
        [System.ComponentModel.Description("设置或者获取当前任务情景的显示状态")]
        public bool IsShowContext
        {
            get { return (bool)GetValue(IsShowContextProperty); }
            set { SetValue(IsShowContextProperty, value); }
        }
        #endregion
        #region IsShowEndAt
        /// <summary>
        /// Gets or sets the IsShowEndAt.
        /// </summary>
        [System.ComponentModel.Description("设置或者获取当前任务结束时间的显示状态")]
        public bool IsShowEndAt
        {
            get { return (bool)GetValue(IsShowEndAtProperty); }
            set { SetValue(IsShowEndAtProperty, value); }
        }
        #endregion
        #region StartAtColor
        /// <summary>
        /// Gets or sets the StartAtColor.
        /// </summary>
        [System.ComponentModel.Description("设置或者获取当前任务开始时间的颜色")]
        public SolidColorBrush StartAtColor
        {
            get { return (SolidColorBrush)GetValue(StartAtColorProperty); }
            set { SetValue(StartAtColorProperty, value); }
        }
        #endregion
        #region EndAtColor
        /// <summary>
        /// Gets or sets the EndAtColor.
        /// </summary>
        [System.ComponentModel.Description("设置或者获取当前任务结束时间的颜色")]
        public SolidColorBrush EndAtColor
        {
            get { return (SolidColorBrush)GetValue(EndAtColorProperty); }
            set { SetValue(EndAtColorProperty, value); }
        }
        #endregion
        #region CompleteTaskCommand
        /// <summary>
        /// Gets or sets the CompleteTaskCommand.
        /// </summary>
        [System.ComponentModel.Description("完成该任务命令")]
        public ICommand CompleteTaskCommand
        {
            get { return (ICommand)GetValue(CompleteTaskCommandProperty); }
            set { SetValue(CompleteTaskCommandProperty, value); }
        }
        #endregion
        #region Task
        /// <summary>
        /// Gets or sets the Task.
        /// </summary>
        public Task Task
        {
            get { return (Task) GetValue(TaskProperty); }
            set { SetValue(TaskProperty, value); }
        }
        #endregion
        #endregion
        #region Event
        /// <summary>
        /// 当前任务备注更新事件
        /// </summary>
        [System.ComponentModel.Description("当前任务备注被更新后发生")]
        public event RoutedPropertyChangedEventHandler<string> NoteUpdated
        {
            // Handlers are stored in the routed event system, so they can be attached here or on
            // any ancestor through NoteUpdatedEvent.
            add { AddHandler(NoteUpdatedEvent, value); }
            remove { RemoveHandler(NoteUpdatedEvent, value); }
        }
        /// <summary>
        /// Called from NotePropertyChangedCallback after every Note change. It hides the icon for a
        /// null or empty note and shows it otherwise, then raises NoteUpdated, so handlers see the
        /// icon already updated; an override that skips the base call loses both steps.
        /// </summary>
        protected virtual void OnNoteUpdated(string oldValue,string newValue)
        {
            var e = new RoutedPropertyChangedEventArgs<string>(oldValue, newValue, NoteUpdatedEvent);
            if (string.IsNullOrEmpty(newValue))
            {
                this.NoteImg.Visibility = Visibility.Collapsed;
            }
            else
            {
                this.NoteImg.Visibility = Visibility.Visible;
            }
            RaiseEvent(e);
        }
        #endregion
    }
}
