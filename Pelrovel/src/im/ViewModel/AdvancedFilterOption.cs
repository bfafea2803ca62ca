/*
 * Holds the state of one row in an advanced filter editor: the criterion kind it uses, its
 * selected values, an include/exclude choice, a date preset or numeric range, contact emails, and
 * two open flags. Each setter stores a value only when it differs from the current one, then
 * raises PropertyChanged through OnPropertyChanged so bound views refresh. StartIndex and EndIndex
 * adjust each other to keep a numeric range ordered. Changing Option empties the list of selected
 * values.
 */
using System.Collections.Generic;
using System.ComponentModel;

namespace Pelrovel.im.ViewModel
{
    public class AdvancedFilterOption : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        private string _option;
        public string Option
        {
            get { return _option; }
            set { 
                // Changing the kind invalidates earlier picks, so the existing list is emptied in
                // place rather than replaced. Options is raised as well so bindings reread it,
                // since its reference has not changed. Callers that fill Options must therefore
                // set Option first.
                if (_option != value) {
                    _option = value;
                    if (Options != null) {
                        Options.Clear();
                    }
                    OnPropertyChanged("Option");
                    OnPropertyChanged("Options");
                }
            }
        }

        private string _InExclude;
        public string InExclude
        {
            get { return _InExclude; }
            set {
                if (_InExclude != value) {
                    _InExclude = value;
                    OnPropertyChanged("InExclude");
                }
            }
        }

        private string _dateTimeOption;
        public string DateTimeOption
        {
            get { return _dateTimeOption; }
            set { 
                if (_dateTimeOption != value) {
                    _dateTimeOption = value;
                    OnPropertyChanged("DateTimeOption");
                }
            }
        }

        private List<string> _options;
        public List<string> Options
        {
            get { return _options; }
            set { 
                if (_options != value) {
                    _options = value;
                    OnPropertyChanged("Options");
                }
            }
        }


        private List<string> _contacts;
        public List<string> Contacts
        {
            get { return _contacts; }
            set { 
                if (_contacts != value) {
                    _contacts = value;
                    OnPropertyChanged("Contacts");
                }
            }
        }

        /// <summary>
        /// Creates the list on first use, which already raises Contacts through the setter. The
        /// explicit raise after Add is still needed because appending to a List&lt;string&gt; sends
        /// no notification of its own.
        /// </summary>
        public void AddContact(string email) {
            if (Contacts == null) {
                Contacts = new List<string>();
            }
            Contacts.Add(email);
            OnPropertyChanged("Contacts");
        }

        /// <summary>
        /// Does nothing when there is no list or it is empty. Otherwise it drops the most recently
        /// added email and raises Contacts, for the same in-place-change reason as AddContact.
        /// </summary>
        public void RemoverLastContact() {
            if (Contacts == null || Contacts.Count == 0) {
                return;
            }
            Contacts.RemoveAt(Contacts.Count - 1);
            OnPropertyChanged("Contacts");
        }


        private string _startIndex;
        public string StartIndex
        {
            get { return _startIndex; }
            set { 
                if (_startIndex != value) {
                    _startIndex = value;
                    // Keeps the range ordered only when both values parse as integers; blank or
                    // non-numeric input is stored as-is. Example: with EndIndex "3", setting
                    // StartIndex to "5" pushes EndIndex to "6". The nested EndIndex setter then
                    // sees 5 ≤ 6 and stops, and StartIndex is announced after that.
                    if (!string.IsNullOrWhiteSpace(_endIndex)) {
                        int endint = 0;
                        if (int.TryParse(_endIndex, out endint)) {
                            int startint = 0;
                            if (int.TryParse(_startIndex, out startint)) {
                                if (startint > endint) {
                                    EndIndex = (startint+1).ToString();
                                }
                            }
                        }
                    }
                    OnPropertyChanged("StartIndex");
                }
            }
        }

        private string _endIndex;
        public string EndIndex
        {
            get { return _endIndex; }
            set { 
                if (_endIndex != value) {
                    _endIndex = value;
                    // Mirrors the StartIndex rule. With StartIndex "5", setting EndIndex to "2"
                    // pulls StartIndex down to "1", and that setter finds 1 ≤ 2 and changes
                    // nothing more. A start that is null or does not parse leaves the pair
                    // unadjusted.
                    if (!string.IsNullOrWhiteSpace(_endIndex)) {
                        int endint = 0;
                        if (int.TryParse(_endIndex, out endint)) {
                            int startint = 0;
                            if (int.TryParse(_startIndex, out startint)) {
                                if(startint > endint) {
                                    StartIndex = (endint - 1).ToString();
                                }
                            }
                        }
                    }
                    OnPropertyChanged("EndIndex");
                }
            }
        }

        private bool _isOpen;
        public bool IsOpen
        {
            get { return _isOpen; }
            set { 
                if (_isOpen != value) {
                    _isOpen = value;
                    OnPropertyChanged("IsOpen");
                }
            }
        }

        private bool _isopen2;
        public bool IsOpen2
        {
            get { return _isopen2; }
            set { 
                if (_isopen2 != value) {
                    _isopen2 = value;
                    OnPropertyChanged("IsOpen2");
                }
            }
        }

        /// <summary>
        /// Because of the null check, raising a change with no subscribers does nothing.
        /// </summary>
        private void OnPropertyChanged(string propertyName) {
            if (PropertyChanged != null) {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }
}
