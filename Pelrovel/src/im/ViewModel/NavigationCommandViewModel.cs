/*
 * Exposes one sidebar entry's state to WPF bindings through MvvmLight's ViewModelBase. Each value
 * property keeps a private backing field, and its setter writes and raises a change notification
 * only when the new value differs. Assigning an equal value therefore does nothing, and bound
 * controls update once per real change.
 */
using Pelrovel.im.Model;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Messaging;
using System.Windows.Controls;
using System.Windows.Input;

namespace Pelrovel.im.ViewModel
{
    public class NavigationCommandViewModel : ViewModelBase
    {
        private bool _isSelected;
        private int _numberOfContents;
        private bool _isShow;
        private bool _isDragging;
        private bool _isFrezee;
        private bool _isActive;

        /// <summary>
        /// Plain auto-property with no change notification, so assigning a different box after the
        /// view has bound to it will not refresh the view.
        /// </summary>
        public Box Box { get; set; }

        public bool IsShow
        {
            get
            {
                return _isShow;
            }
            set
            {
                if (_isShow != value)
                {
                    _isShow = value;
                    // The string must match the property name exactly; a typo, or renaming only
                    // one of them, silently stops bound controls from updating.
                    RaisePropertyChanged("IsShow");
                }
            }
        }

        public bool IsActive
        {
            get
            {
                return _isActive;
            }
            set
            {
                if (_isActive != value)
                {
                    _isActive = value;
                    RaisePropertyChanged("IsActive");
                }
            }
        }

        public bool IsFrezee
        {
            get { return _isFrezee; }
            set
            {
                if (_isFrezee != value)
                {
                    _isFrezee = value;
                    RaisePropertyChanged("IsFrezee");
                }
            }
        }

        /// <summary>
        /// Also raises no notification, so a command assigned after binding is not picked up by the
        /// bound control.
        /// </summary>
        public ICommand Command { get; set; }

        public bool IsSelected
        {
            get { return _isSelected; }
            set
            {
                if (_isSelected != value)
                {
                    _isSelected = value;
                    RaisePropertyChanged("IsSelected");
                }
            }
        }

        /// <summary>
        /// Notifies under its own spelling, NumberOfContants, not the field's, so bindings must use
        /// that spelling.
        /// </summary>
        public int NumberOfContants
        {
            get { return _numberOfContents; }
            set
            {
                if (_numberOfContents != value)
                {
                    _numberOfContents = value;
                    RaisePropertyChanged("NumberOfContants");
                }
            }
        }

        public bool IsDragging
        {
            get
            {
                return this._isDragging;
            }
            set
            {
                if (value != this._isDragging)
                {
                    this._isDragging = value;
                    base.RaisePropertyChanged("IsDragging");
                }
            }
        }
    }
}
