/*
 * Message that carries a BoxTypes value and a PelrovelViewModelBase instance together.
 */
using Pelrovel.im.ViewModel;
using Pelrovel.DataAccess.Common;

namespace Pelrovel.im.Messages
{
    public class RefreshContantViewMessage
    {
        public BoxTypes CurrentBox { get; set; }

        public PelrovelViewModelBase CurrentVM { get; set; }
    }
}
