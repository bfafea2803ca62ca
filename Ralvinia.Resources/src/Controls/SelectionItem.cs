/*
 * Bindable option with a numeric key and display name; only IsSelected raises change
 * notifications.
 */
using System.ComponentModel;

namespace Ralvinia.Resources.Controls
{
    public class SelectionItem : INotifyPropertyChanged
    {
        private bool _isSelectd;

        /// <summary>
        /// Key and Name raise no notifications, so bindings see their values only as they were when
        /// first read.
        /// </summary>
        public int Key { get; set; }

        public string Name { get; set; }

        public bool IsSelected
        {
            get
            {
                return _isSelectd;
            }
            set
            {
                // Assigning the current value again raises no event, so listeners hear only real
                // changes.
                if (_isSelectd != value)
                {
                    _isSelectd = value;

                    if (null != PropertyChanged)

                        PropertyChanged(this, new PropertyChangedEventArgs("IsSelected"));
                }
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;
    }
}
