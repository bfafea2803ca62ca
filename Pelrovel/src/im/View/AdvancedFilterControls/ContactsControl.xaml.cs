using Pelrovel.im.View.BaseContentControl;

namespace Pelrovel.im.View.AdvancedFilterControls
{
    /// <summary>
    /// Popup list of contact emails (Item1 of its Tuple DataContext); a click hands the email to
    /// the command in Item2.
    /// </summary>
    public partial class ContactsControl : PelrovelUserControl
    {
        public ContactsControl()
        {
            InitializeComponent();
        }
    }
}
