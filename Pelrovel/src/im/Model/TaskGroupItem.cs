/*
 * A group title row in the main task list (MainViewModel.Tasks). IsPackup tells whether the
 * group's tasks are folded away; it raises PropertyChanged like Task.IsPackup does.
 */
using System.ComponentModel;

namespace Pelrovel.im.Model
{
    public class TaskGroupItem : INotifyPropertyChanged
    {
        private bool _isPackup;

        public string GroupName { get; set; }

        public bool IsPackup
        {
            get { return _isPackup; }
            set
            {
                if (_isPackup != value)
                {
                    _isPackup = value;
                    PropertyChangedEventHandler propertyChanged = PropertyChanged;
                    if (propertyChanged != null)
                    {
                        propertyChanged(this, new PropertyChangedEventArgs("IsPackup"));
                    }
                }
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;
    }
}
