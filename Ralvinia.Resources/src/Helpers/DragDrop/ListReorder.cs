/*
 * Reorders an item inside its group of a non-generic list. The group range is asked of whoever
 * listens for DragDropCalcGroupIndex on the default MVVM Light Messenger, and the move uses the
 * list's own Move(int, int) when it has one.
 */
using System.Collections;
using System.Collections.Generic;
using GalaSoft.MvvmLight.Messaging;

namespace Ralvinia.Resources.Helpers.DragDrop
{
    /// <summary>
    /// 列表内拖拽排序
    /// </summary>
    public static class ListReorder
    {
        /// <summary>
        /// 把 item 移到 overItem 所在的位置。先以 DragDropCalcGroupIndex 问出 item 所在组的范围 [Key, Value)；
        /// 没有人回答、overItem 在组外或与 item 不是同一类项（如组头）时不移动
        /// </summary>
        public static bool MoveInsideGroup(IList list, object item, object overItem)
        {
            if (item == null || overItem == null) return false;
            int from = list.IndexOf(item);
            int to = list.IndexOf(overItem);
            if (from < 0 || to < 0 || from == to) return false;

            KeyValuePair<int, int>? range = null;
            // Messenger.Default.Send delivers the message to its recipients before it returns, so
            // range holds an answer by the next line or stays null if nobody replied.
            Messenger.Default.Send<DragDropCalcGroupIndex>(new DragDropCalcGroupIndex
            {
                item = item,
                list = list,
                callback = r => range = r
            });
            // The range is half-open: with Key 3 and Value 7, targets 3 to 6 are accepted and 7 is
            // refused.
            if (range == null || to < range.Value.Key || to >= range.Value.Value) return false;
            if (overItem.GetType() != item.GetType()) return false;

            // ObservableCollection 用 Move，只发一次 Move 通知
            var move = list.GetType().GetMethod("Move", new[] { typeof(int), typeof(int) });
            if (move != null)
            {
                move.Invoke(list, new object[] { from, to });
            }
            else
            {
                // This gives the same order as Move: for [A, B, C] with from 0 and to 2, removing
                // A leaves [B, C], and inserting at 2 gives [B, C, A].
                list.RemoveAt(from);
                list.Insert(to, item);
            }
            return true;
        }
    }
}
