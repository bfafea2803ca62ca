/*
 * Holds the task being entered in a quick-entry form. On OK it publishes the result of
 * Utility.CopyHelper.Copy on that task through the default Messenger and starts a fresh empty
 * task. The command is built lazily on first access and is enabled only while the current title is
 * non-empty.
 */
using System;
using GalaSoft.MvvmLight;
using System.Windows.Input;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Messaging;
using Pelrovel.DataAccess;

namespace Pelrovel.im.ViewModel
{
    public  class QuickNewTaskViewModel : ViewModelBase
    {

        private Task _item;
        public Task Item
        {
            get
            {
                return _item;
            }
            set
            {
                if (_item != value)
                {
                    _item = value;
                    RaisePropertyChanged("Item");
                }
            }
        }

        private ICommand _okCommand;
        public ICommand OkCommand
        {
            get
            {
                if (_okCommand == null)
                {
                    CreateOkCommand();
                }

                return _okCommand;
            }
        }

        public QuickNewTaskViewModel()
        {
            Item = new Task();
        }

        private void CreateOkCommand()
        {
            _okCommand = new RelayCommand(
                ()=>
                {
                    // Item is read before it is replaced, so the sent task carries the entered
                    // values. Assigning the new Task raises a change that moves bindings to the
                    // empty one.
                    var task = (Task)Utility.CopyHelper.Copy(Item);
                    Item = new Task();
                    Messenger.Default.Send(task);
                },
                ()=>
                {
                    // A title made only of spaces counts as non-empty here.
                    return !String.IsNullOrEmpty(Item.Title);
                });
        }
    }
}
