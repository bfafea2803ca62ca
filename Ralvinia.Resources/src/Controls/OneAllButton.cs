/*
 * Defines a templated content control with two toggle buttons labelled by OneString and AllString,
 * which default to "One" and "All". Each button has its own command property, OneClickCommand and
 * AllClickCommand. A theme style chosen in the static constructor supplies the look. Once the
 * template is applied, the two named toggle parts are looked up and kept in fields.
 */
using System;
using System.Windows.Controls.Primitives;
using System.Windows;
using System.Windows.Controls;

namespace Ralvinia.Resources.Controls
{
    /// <summary>
    /// Declares that a template should supply two ToggleButtons, named by the constants OneButton
    /// and AllButton.
    /// </summary>
    [TemplatePart(Name = OneButonName, Type = typeof(ToggleButton))]
    [TemplatePart(Name = AllButtonName, Type = typeof(ToggleButton))]
    public class OneAllButton : ContentControl
    {
        public const string OneButonName = "OneButton";
        public const string AllButtonName = "AllButton";
        ToggleButton _onebtn;
        ToggleButton _allbtn;

        public static readonly DependencyProperty OneStringProperty =
      DependencyProperty.Register("OneString", typeof(string),
      typeof(OneAllButton), new UIPropertyMetadata("One"));

        public string OneString
        {
            get { return (string)GetValue(OneStringProperty); }
            set { SetValue(OneStringProperty, value); }
        }

        public static readonly DependencyProperty AllStringProperty =
      DependencyProperty.Register("AllString", typeof(string),
      typeof(OneAllButton), new UIPropertyMetadata("All"));

        public string AllString
        {
            get { return (string)GetValue(AllStringProperty); }
            set { SetValue(AllStringProperty, value); }
        }


        public static readonly DependencyProperty OneClickCommandProperty =
       DependencyProperty.Register("OneClickCommand", typeof(System.Windows.Input.ICommand),typeof(OneAllButton), new UIPropertyMetadata(null));

        public System.Windows.Input.ICommand OneClickCommand
        {
            get { return (System.Windows.Input.ICommand)GetValue(OneClickCommandProperty); }
            set { SetValue(OneClickCommandProperty, value); }
        }


        public static readonly DependencyProperty AllClickCommandProperty =
      DependencyProperty.Register("AllClickCommand", typeof(System.Windows.Input.ICommand), typeof(OneAllButton), new UIPropertyMetadata(null));

        public System.Windows.Input.ICommand AllClickCommand
        {
            get { return (System.Windows.Input.ICommand)GetValue(AllClickCommandProperty); }
            set { SetValue(AllClickCommandProperty, value); }
        }

        /// <summary>
        /// Overriding DefaultStyleKey makes WPF look up the default style keyed by the OneAllButton
        /// type rather than by ContentControl. Without a matching theme style the control has no
        /// template and the parts are never found.
        /// </summary>
        static OneAllButton()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(OneAllButton), new FrameworkPropertyMetadata(typeof(OneAllButton)));
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            // The as cast yields null when the template has no child of that name or the child is
            // not a ToggleButton, so both fields may be null afterwards.
            _onebtn = this.GetTemplateChild(OneButonName) as ToggleButton;
            _allbtn = this.GetTemplateChild(AllButtonName) as ToggleButton;
        }
    }
}
