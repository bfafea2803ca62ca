/*
 * Presents one goal as a templated row whose context menu edits, trashes or restores it, and whose
 * double-click opens its details. The Edit, Trash and Restore menu items are looked up by name
 * when the template is applied, so their visibility can only be adjusted after that point.
 * Visibility depends on two values: TranshAt (nonzero means the goal is already trashed) and
 * SelectedCount (two or more means a multi-selection). Every action runs a bound ICommand, if one
 * is set, with the row's DataContext, except trashing a multi-selection, which passes
 * SelectedItems instead.
 */
using System.Windows.Controls;
using System.Windows;
using System.Windows.Input;

namespace Ralvinia.Resources.Controls
{
    public class GoalBar :ContentControl
    {
        /// <summary>
        /// Each change of SelectedCount recomputes which menu items are visible. Example:
        /// SelectedCount 3 with TranshAt 0 shows only Trash, while SelectedCount 1 with TranshAt 0
        /// shows Edit and Trash; any count with a nonzero TranshAt shows only Restore.
        /// </summary>
        public static readonly DependencyProperty SelectedCountProperty =
            DependencyProperty.Register("SelectedCount", typeof(int), typeof(GoalBar),
            new UIPropertyMetadata(0,(s,arg)=>{
                GoalBar gb = s as GoalBar;
                if(gb == null) return;
                // Before OnApplyTemplate has run the menu item fields are still null, so an early
                // change is ignored here and OnApplyTemplate sets the initial state instead.
                if(gb.EditContextItem == null || gb.TranshContextItem == null || gb.UnTranshContextItem == null) return;
                // Counts of 0 and 1 both count as a single goal, matching the threshold that
                // _transhItem_Click uses.
                if((int)arg.NewValue <2){
                    // A trashed goal can only be restored, never edited or trashed again.
                    if(gb.TranshAt!=0){
                        gb.EditContextItem.Visibility = Visibility.Collapsed;
                        gb.TranshContextItem.Visibility = Visibility.Collapsed;
                        gb.UnTranshContextItem.Visibility = Visibility.Visible;
                    }else{
                        gb.EditContextItem.Visibility = Visibility.Visible;
                        gb.TranshContextItem.Visibility = Visibility.Visible;
                        gb.UnTranshContextItem.Visibility = Visibility.Collapsed;

                    }  
                }
                else
                {
                    if(gb.TranshAt!=0){
                        gb.EditContextItem.Visibility = Visibility.Collapsed;
                        gb.TranshContextItem.Visibility = Visibility.Collapsed;
                        gb.UnTranshContextItem.Visibility = Visibility.Visible;
                    }else{
                        // Edit runs on this row's DataContext alone, so it is hidden whenever
                        // several goals are selected; Trash stays visible and becomes a bulk
                        // action.
                        gb.EditContextItem.Visibility = Visibility.Collapsed;
                        gb.TranshContextItem.Visibility = Visibility.Visible;
                        gb.UnTranshContextItem.Visibility = Visibility.Collapsed;

                    } 
                }
            }));

        /// <summary>
        /// Runs with SelectedItems as its parameter when Trash is clicked and SelectedCount is at
        /// least 2.
        /// </summary>
        public static readonly DependencyProperty TranshManyCommandProperty =
            DependencyProperty.Register("TranshManyCommand", typeof(ICommand), typeof(GoalBar),
            new UIPropertyMetadata(null));

        public static readonly DependencyProperty IsShowIconProperty =
            DependencyProperty.Register("IsShowIcon", typeof(bool), typeof(GoalBar), new PropertyMetadata(true));

        /// <summary>
        /// Typed as object and handed to TranshManyCommand unchanged; the control never reads its
        /// contents.
        /// </summary>
        public static readonly DependencyProperty SelectedItemsProperty =
            DependencyProperty.Register("SelectedItems", typeof(object), typeof(GoalBar), 
            new UIPropertyMetadata(null));

        public static readonly DependencyProperty UnTranshICommandProperty =
            DependencyProperty.Register("UnTranshICommand", typeof(ICommand), typeof(GoalBar), new PropertyMetadata(null));

        public static readonly DependencyProperty TrashCommandProperty =
            DependencyProperty.Register("TrashCommand", typeof(ICommand), typeof(GoalBar), new PropertyMetadata(null));

        public static readonly DependencyProperty EditCommandProperty =
            DependencyProperty.Register("EditCommand", typeof(ICommand), typeof(GoalBar), new PropertyMetadata(null));

        /// <summary>
        /// Zero means the goal is not trashed; any other value switches the menu to Restore only.
        /// </summary>
        public static readonly DependencyProperty TranshAtProperty =
            DependencyProperty.Register("TranshAt", typeof(long), typeof(GoalBar), new PropertyMetadata((long)0,(s,arg)=>{
                GoalBar gb = s as GoalBar;
                if(gb == null) return;
                SelectedCountProperty.GetMetadata(gb).PropertyChangedCallback(gb,
                    new DependencyPropertyChangedEventArgs(SelectedCountProperty, gb.SelectedCount, gb.SelectedCount));
            })); 
         

        public static readonly DependencyProperty ShowGoalDetailCommandProperty =
            DependencyProperty.Register("ShowGoalDetailCommand", typeof(ICommand), typeof(GoalBar), new PropertyMetadata(null));

        

        public static readonly DependencyProperty ComplelteCommandProperty =
            DependencyProperty.Register("ComplelteCommand", typeof(ICommand), typeof(GoalBar), new PropertyMetadata(null));

       
        public static readonly DependencyProperty GoalNameProperty =
            DependencyProperty.Register("GoalName", typeof(string), typeof(GoalBar), new PropertyMetadata(string.Empty));
        
        public string GoalName
        {
            get { return (string)GetValue(GoalNameProperty); }
            set { SetValue(GoalNameProperty, value); }
        }

      

        public ICommand ComplelteCommand
        {
            get { return (ICommand)GetValue(ComplelteCommandProperty); }
            set { SetValue(ComplelteCommandProperty, value); }
        }

        

        public ICommand ShowGoalDetailCommand
        {
            get { return (ICommand)GetValue(ShowGoalDetailCommandProperty); }
            set { SetValue(ShowGoalDetailCommandProperty, value); }
        }

        public long TranshAt
        {
            get { return (long)GetValue(TranshAtProperty); }
            set { SetValue(TranshAtProperty, value); }
        }

        public ICommand EditCommand
        {
            get { return (ICommand)GetValue(EditCommandProperty); }
            set { SetValue(EditCommandProperty, value); }
        }

        public ICommand TrashCommand
        {
            get { return (ICommand)GetValue(TrashCommandProperty); }
            set { SetValue(TrashCommandProperty, value); }
        }

        public ICommand UnTranshICommand
        {
            get { return (ICommand)GetValue(UnTranshICommandProperty); }
            set { SetValue(UnTranshICommandProperty, value); }
        }

        public int SelectedCount
        {
            get { return (int)GetValue(SelectedCountProperty); }
            set { SetValue(SelectedCountProperty, value); }
        }

        public ICommand TranshManyCommand
        {
            get { return (ICommand)GetValue(TranshManyCommandProperty); }
            set { SetValue(TranshManyCommandProperty, value); }
        }

        public object SelectedItems
        {
            get { return GetValue(SelectedItemsProperty); }
            set { SetValue(SelectedItemsProperty, value); }
        }


        public bool IsShowIcon
        {
            get { return (bool)GetValue(IsShowIconProperty); }
            set { SetValue(IsShowIconProperty, value); }
        }


        /// <summary>
        /// These names must match the x:Name values of the menu items in the control template, or
        /// GetTemplateChild finds nothing.
        /// </summary>
        private const string EditMenuItem = "EditMenuItem";
        private const string DeleteMenuItem = "DeleteMenuItem";
        private const string UnTrashMenuItem = "unTrashMenuItem";
        /// <summary>
        /// Set in OnApplyTemplate; the SelectedCount callback depends on them being non-null.
        /// </summary>
        private MenuItem EditContextItem;
        private MenuItem TranshContextItem;
        private MenuItem UnTranshContextItem;

        /// <summary>
        /// Makes the control take its default style, and so its template, from the style keyed to
        /// GoalBar.
        /// </summary>
        static GoalBar()
        {
            FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof(GoalBar),
                new FrameworkPropertyMetadata(typeof(GoalBar)));
        }

        /// <summary>
        /// Wires the double-click, looks up the menu items, sets their initial visibility and
        /// attaches their click handlers.
        /// </summary>
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            this.MouseDoubleClick -= GoalBar_MouseDoubleClick;
            this.MouseDoubleClick += GoalBar_MouseDoubleClick;
            EditContextItem = this.GetTemplateChild(EditMenuItem) as MenuItem;
            TranshContextItem = this.GetTemplateChild(DeleteMenuItem) as MenuItem;
            UnTranshContextItem = this.GetTemplateChild(UnTrashMenuItem) as MenuItem;
            // The initial state takes only TranshAt into account; the multi-selection rules apply
            // from the next change of SelectedCount.
            if (TranshAt != 0)
            {
                EditContextItem.Visibility = Visibility.Collapsed;
                TranshContextItem.Visibility = Visibility.Collapsed;
                UnTranshContextItem.Visibility = Visibility.Visible;
            }
            else
            {
                EditContextItem.Visibility = Visibility.Visible;
                TranshContextItem.Visibility = Visibility.Visible;
                UnTranshContextItem.Visibility = Visibility.Collapsed;
            }
            
            EditContextItem.Click += _editItem_Click;
            TranshContextItem.Click += _transhItem_Click;
            UnTranshContextItem.Click += _unTranshItem_Click;             
        }

        /// <summary>
        /// Restoring always acts on this row's own goal, never on the selection.
        /// </summary>
        private void _unTranshItem_Click(object sender, RoutedEventArgs e)
        {
            if (UnTranshICommand != null)
            {
                UnTranshICommand.Execute(this.DataContext);
            }
        }

        /// <summary>
        /// The bulk command receives the whole selection as SelectedItems, while the single command
        /// receives only this row's DataContext.
        /// </summary>
        private void _transhItem_Click(object sender, RoutedEventArgs e)
        {
            if (SelectedCount < 2)
            {
                if (TrashCommand != null)
                {
                    TrashCommand.Execute(this.DataContext);
                }
            }
            else
            {
                if (TranshManyCommand != null)
                {
                    TranshManyCommand.Execute(SelectedItems);
                }
            }
        }

        private void _editItem_Click(object sender, RoutedEventArgs e)
        {
            if (EditCommand != null)
            {
                EditCommand.Execute(this.DataContext);
            }
        }

        /// <summary>
        /// Double-clicking anywhere on the row opens the goal's details.
        /// </summary>
        private void GoalBar_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            if (ShowGoalDetailCommand != null)
                ShowGoalDetailCommand.Execute(this.DataContext);

        }
    }
}
