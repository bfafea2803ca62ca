using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using GalaSoft.MvvmLight.Messaging;
using Ralvinia.Resources.Helpers;
using Ralvinia.Resources.Helpers.DragDrop;
using Xunit;

namespace Pelrovel.Tests
{
    public class LibraryTests
    {
        private class Header { }

        private class Row { }

        // A row dropped on another row of its list moves there when both are in the group the app names through
        // DragDropCalcGroupIndex; a drop outside the group, on a group header, or with nobody answering moves nothing.
        [Fact]
        public void DropInsideList_MovesTheRowOnlyWithinItsGroup()
        {
            Header h1 = new Header(), h2 = new Header();
            Row a = new Row(), b = new Row(), c = new Row(), d = new Row();
            var list = new ObservableCollection<object> { h1, a, b, c, h2, d };
            var actions = new List<NotifyCollectionChangedAction>();
            list.CollectionChanged += (s, e) => actions.Add(e.Action);

            Assert.False(ListReorder.MoveInsideGroup(list, c, a));

            var recipient = new object();
            // The app answers with the header index of the item's group and the index of the next header.
            Messenger.Default.Register<DragDropCalcGroupIndex>(recipient, m => m.callback(new KeyValuePair<int, int>(0, 4)));
            try
            {
                Assert.False(ListReorder.MoveInsideGroup(list, c, d));
                Assert.False(ListReorder.MoveInsideGroup(list, c, h1));
                Assert.Empty(actions);

                Assert.True(ListReorder.MoveInsideGroup(list, c, a));
                Assert.Equal(new object[] { h1, c, a, b, h2, d }, list);
                // One Move notification, not a Remove (InboxView reads a Remove as an emptied inbox).
                Assert.Equal(NotifyCollectionChangedAction.Move, Assert.Single(actions));
            }
            finally
            {
                Messenger.Default.Unregister(recipient);
            }
        }
    }
}
