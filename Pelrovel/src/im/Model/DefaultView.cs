/*
 * Wraps a task sequence in a WPF ICollectionView for binding, and does nothing on search or
 * refresh instead of grouping and filtering.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Data;
using Pelrovel.DataAccess;
using Pelrovel.im.ViewModel;

namespace Pelrovel.im.Model
{
    public class DefaultView : PelrovelViewModelBase, INotifyPropertyChanged
    {
        public ICollectionView Tasks { get; private set; }

        #region property change handling

        public DefaultView(ICollectionView tasks)
        {
            this.Tasks = tasks;
        }

        public DefaultView(IEnumerable<Object> tasks)
        {
            // GetDefaultView returns the view shared by every binding to the same source, so
            // sorting or filtering done through Tasks affects them too.
            this.Tasks = CollectionViewSource.GetDefaultView(tasks);
        }

        public DefaultView()
        {

        }

        public void SetSource(IEnumerable<Object> tasks)
        {
            this.Tasks = CollectionViewSource.GetDefaultView(tasks);
            // The view is rebuilt rather than changed, so bindings must be told to read Tasks
            // again.
            this.OnPropertyChanged("Tasks");
        }

        protected void OnPropertyChanged(string name)
        {
            PropertyChangedEventHandler handler = this.PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(name));
            }
        }

        /// <summary>
        /// Hides the inherited event. The class implements INotifyPropertyChanged again, so the
        /// interface maps to this event, which is the only one OnPropertyChanged raises.
        /// </summary>
        public new event PropertyChangedEventHandler PropertyChanged;
        #endregion

        public override Dictionary<string, List<Task>> Search(string key)
        {
            return new Dictionary<string, List<Task>>();
        }

        /// <summary>
        /// Sends no top bar count and applies no tag filter, unlike the base.
        /// </summary>
        public override void RefreshView()
        {
        }
    }
}
