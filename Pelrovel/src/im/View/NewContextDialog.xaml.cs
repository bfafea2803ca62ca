/*
 * Provides one reusable dialog window for naming a context Box. Callers set Box and OriginalName
 * on the shared instance and show it with a MainWindow as Owner. Each activation shows the owner's
 * foreBorder overlay. Save reloads the live contexts and refuses a name already used by another
 * UUID. Otherwise it hides the overlay, sends the Box through the default Messenger and hides the
 * dialog. Cancel and Escape write OriginalName back into the Box, and closing only hides the
 * window, so the same instance is reused.
 */
using Pelrovel.Business;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Pelrovel.DataAccess;
using GalaSoft.MvvmLight.CommandWpf;
using GalaSoft.MvvmLight.Messaging;
using Pelrovel.im.Model;
using Box = Pelrovel.im.Model.Box;

namespace Pelrovel.im.View
{
    /// <summary>
    /// Interaction logic for NewContextDialog.xaml
    /// </summary>
    public partial class NewContextDialog : View.BaseContentControl.PelrovelWindow, INotifyPropertyChanged
    {
        /// <summary>
        /// Filled once when the type is initialised and refreshed on every save, so later additions
        /// are seen.
        /// </summary>
        static List<TContext> AllContexts = Service.GetAllLiveContexts();

        private static NewContextDialog contextDialog;
        /// <summary>
        /// Created lazily on first access. The protected constructor keeps other code from making a
        /// second instance.
        /// </summary>
        public static NewContextDialog ContextDialog
        {
            get
            {
                if (contextDialog == null)
                    contextDialog = new NewContextDialog();
                return contextDialog;
            }
        }

        private Box _box;
        public Box Box
        {
            set
            {
                if (_box != value)
                    _box = value;
                // Both notifications are raised even when the same instance is reassigned, so the
                // bound text refreshes after a caller changes Name on that Box.
                OnPropertyChanged("Box");
                OnPropertyChanged("ContextName");
            }
            get
            {
                // Never returns null: an empty Box is created on first read.
                if (_box == null)
                    _box = new Box();
                return _box;
            }
        }

        /// <summary>
        /// Restored into ContextName on cancel or Escape. A null value ends up as an empty name.
        /// </summary>
        public string OriginalName { get; set; }

        private ICommand _saveCommand;
        public ICommand SaveCommand
        {
            get
            {
                if (_saveCommand == null)
                    _saveCommand = new RelayCommand(
                        () =>
                        {
                            // The comparison is exact and case-sensitive against the trimmed name.
                            // For example, if "Home" exists with UUID A and this Box has UUID B,
                            // renaming B to "Home" returns here and the dialog stays open with
                            // nothing sent. A Box keeping its own name passes because its UUID
                            // matches.
                            AllContexts = Service.GetAllLiveContexts();
                            foreach (var context in AllContexts)
                            {
                                if (context.Name == Box.Name.Trim() && context.UUID != Box.UUID)
                                    // 1. name is same to others
                                    // 2. it is one of the contexts which is about to change name but not the one
                                    return;
                            }
                            // Owner must be a MainWindow. The overlay shown in this_Activated is
                            // hidden before the Box is broadcast to Messenger recipients
                            // registered for Box.
                            var main = Owner as MainWindow;
                            main.foreBorder.Visibility = Visibility.Collapsed;
                            Messenger.Default.Send<Box>(Box);
                            Visibility = Visibility.Collapsed;
                        }
                        ,
                        () =>
                        {
                            // Save is enabled only while the name has non-whitespace text.
                            return !string.IsNullOrWhiteSpace(ContextName);
                        }
                    );
                return _saveCommand;
            }
        }

        public string ContextName
        {
            get
            {
                return Box.Name;
            }
            set
            {
                // Normalises the name before storing it: whitespace-only input becomes empty, and
                // "  Work " becomes "Work".
                if (Box.Name != value)
                {
                    if (string.IsNullOrWhiteSpace(value))
                    {
                        Box.Name = string.Empty;
                    }
                    else
                    {
                        Box.Name = value.Trim();
                    }
                    OnPropertyChanged("ContextName");
                }
            }
        }

        protected NewContextDialog()
        {
            InitializeComponent();
            contextTb.Focus();
            // Preselects any existing text so that typing replaces it.
            if (!string.IsNullOrEmpty(contextTb.Text))
                contextTb.SelectAll();
        }

        private void Border_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Lets the user move the window by dragging the border.
            this.DragMove();
        }

        // notify ui element change
        public event PropertyChangedEventHandler PropertyChanged;
        private void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }

        private void this_Activated(object sender, EventArgs e)
        {
            // shadow effect
            var main = Owner as MainWindow;
            contextTb.Focus();
            // Refocuses and selects all text on every activation, since the one instance is
            // reshown many times.
            contextTb.SelectAll();

            main.foreBorder.Visibility = Visibility.Visible;
        }

        // The one instance is hidden, not closed, so that it can be shown again.
        protected override void OnClosing(CancelEventArgs e)
        {
            // Cancelling the close keeps the singleton usable. A real close would leave
            // ContextDialog holding a closed window.
            e.Cancel = true;
            Visibility = Visibility.Collapsed;
        }

        private void cancelBtn_Click(object sender, RoutedEventArgs e)
        {
            // Writes the original name back into the shared Box, undoing edits made through the
            // binding.
            ContextName = OriginalName;
            Visibility = Visibility.Collapsed;
            return;
        }

        private void this_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Escape)
            {
                // Escape behaves like the cancel button.
                ContextName = OriginalName;
                Visibility = Visibility.Collapsed;
            }
            else if (e.Key == Key.Enter)
            {
                // Enter triggers the same save logic as the Save command.
                SaveCommand.Execute(null);
            }
        }
    }
}
