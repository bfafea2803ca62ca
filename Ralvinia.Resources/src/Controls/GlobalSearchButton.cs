using System.Windows.Controls;
using System.Windows;

namespace Ralvinia.Resources.Controls
{
    public class GlobalSearchButton:Button
    {
        static GlobalSearchButton()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(GlobalSearchButton), new FrameworkPropertyMetadata(typeof(GlobalSearchButton)));
     
        }
        /// <summary>
        /// Invoked whenever application code or internal processes (such as a rebuilding layout pass) call ApplyTemplate. In simplest terms, this means the method is called just before a UI element displays in an application. For more information, see Remarks.
        /// </summary>
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
        }
    }
}
