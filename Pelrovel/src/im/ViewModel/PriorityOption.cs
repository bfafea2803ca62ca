/*
 * Pairs a PriorityEnum value with a change-notifying selection flag, and provides static helpers
 * that cycle one selection through a list of options, wrapping past the ends.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using Pelrovel.DataAccess.Common;

namespace Pelrovel.im.ViewModel
{
    public class PriorityOption : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        private bool _isSelected;
        public bool IsSelected
        {
            get
            {
                return _isSelected;
            }
            set
            {
                // The event is raised only on an actual change, so setting the same value again
                // sends no notification.
                if (_isSelected != value)
                {
                    _isSelected = value;
                    if (PropertyChanged != null)
                        PropertyChanged(this, new PropertyChangedEventArgs("IsSelected"));
                }
            }
        }

        public PriorityEnum Priority { get; set; }

        public static void MoveNextItem(IList<PriorityOption> list)
        {
            var current = list.FirstOrDefault(p => p.IsSelected);
            if (current != null)
            {
                current.IsSelected = false;
                var index = list.IndexOf(current);
                // In a one-item list the same item is cleared and then reselected, since (0 + 1) %
                // 1 is 0, so listeners see two changes.
                index = (index + 1) % list.Count;
                list[index].IsSelected = true;
            }
        }

        public static void MovePrevItem(IList<PriorityOption> list)
        {
            // Only the first selected item moves; any other selected items keep their flag.
            var current = list.FirstOrDefault(p => p.IsSelected);
            if (current != null)
            {
                current.IsSelected = false;
                var index = list.IndexOf(current);
                index--;
                if (index < 0)
                {
                    index = list.Count - 1;
                }
                list[index].IsSelected = true;
            }
        }
    }
}
