using Pelrovel.im.View.BaseContentControl;

namespace Pelrovel.im.View.AdvancedFilterControls
{
    /// <summary>
    /// Popup list of the values of one filter condition (a list of MultiOption), each checked or
    /// not.
    /// </summary>
    public partial class OptionsControl : PelrovelUserControl
    {
        public OptionsControl()
        {
            InitializeComponent();
        }
    }
}
