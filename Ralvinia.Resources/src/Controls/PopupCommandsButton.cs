/*
 * Provides a button that flips a ShowPopup flag on every click. Whenever its template popup opens,
 * the popup is shifted up and to the left by half its content width. PopupCommand is the item type
 * for the PopupCommands collection: a No and Txt pair plus an IsChecked flag that notifies
 * bindings when it changes, with New producing a copy.
 */
using System;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.ComponentModel;

namespace Ralvinia.Resources.Controls
{
    [TemplatePart(Name = "PART_Popup", Type = typeof(Popup))]
    public class PopupCommandsButton : Button
    {
        public static readonly DependencyProperty PopupClickCommandProperty =
         DependencyProperty.Register("PopupClickCommand", typeof(ICommand), typeof(PopupCommandsButton), new UIPropertyMetadata(null));

        public static readonly DependencyProperty PopupCommandsProperty =
        DependencyProperty.Register("PopupCommands", typeof(ObservableCollection<PopupCommand>), typeof(PopupCommandsButton), new UIPropertyMetadata(null));

        public static readonly DependencyProperty ShowPopupProperty =
        DependencyProperty.Register("ShowPopup", typeof(bool), typeof(PopupCommandsButton), new UIPropertyMetadata(false));
         
        
        static PopupCommandsButton()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(PopupCommandsButton), new FrameworkPropertyMetadata(typeof(PopupCommandsButton)));
        }

        public bool ShowPopup
        {
            get { return (bool)GetValue(ShowPopupProperty); }
            set { SetValue(ShowPopupProperty, value); }
        }

        public ICommand PopupClickCommand
        {
            get { return (ICommand)GetValue(PopupClickCommandProperty); }
            set { SetValue(PopupClickCommandProperty, value); }
        }

        public ObservableCollection<PopupCommand> PopupCommands
        {
            get { return (ObservableCollection<PopupCommand>)GetValue(PopupCommandsProperty); }
            set { SetValue(PopupCommandsProperty, value); }
        } 
        

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            var popup = this.GetTemplateChild("PART_Popup") as Popup;
            popup.Opened += new System.EventHandler(popup_Opened); 
        }

        protected override void OnClick()
        {
            // base.OnClick runs first, so the Click event and any bound Command fire before the
            // flag changes. The flag then alternates: false becomes true on the first click and
            // goes back to false on the next.
            base.OnClick();
            ShowPopup = !ShowPopup;
        }

        private void popup_Opened(object sender, EventArgs e)
        {
            Popup p = sender as Popup;
            Grid g = p.Child as Grid;
            // The offsets are recomputed on every opening from the Grid's current ActualWidth. For
            // example, a Grid 180 wide gives a HorizontalOffset of -90, moving the popup left by
            // half its width, and the popup is raised by 10.
            p.VerticalOffset = -10;
            p.HorizontalOffset = -(g.ActualWidth / 2); 
        }

    }

    public class PopupCommand : INotifyPropertyChanged
    {
        private bool _isChecked;

        public event PropertyChangedEventHandler PropertyChanged;
        public string No { get; set; }
        public string Txt { get; set; }
        public bool IsChecked
        {
            get
            {
                return _isChecked;
            }
            set
            {
                // Comparing first means PropertyChanged fires only on a real change, so assigning
                // the same value twice raises no event.
                if(_isChecked != value)
                {
                    _isChecked= value;
                    if (PropertyChanged != null)
                    {
                        PropertyChanged(this, new PropertyChangedEventArgs("IsChecked"));
                    }
                }
            }
        }

        /// <summary>
        /// 新建一个[PopupCommand]
        /// </summary>
        public PopupCommand New()
        {
            // The copy carries No, Txt and IsChecked but none of the original's PropertyChanged
            // subscribers, so checking one instance does not notify listeners of the other.
            return new PopupCommand { No = this.No, Txt = this.Txt, IsChecked = this.IsChecked };
        }
    }

}
