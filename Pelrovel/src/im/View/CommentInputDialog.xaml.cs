/*
 * Collects a comment for one task and posts it. The text box writes Comment on every keystroke,
 * and PostCommand's can-execute check reads it. Running the command builds a TComment from the
 * trimmed text, the current user and the assigned Task, sends it through the default messenger,
 * then closes the window. Task must be set before posting.
 */
using System;
using System.ComponentModel;
using System.Data.Common;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;
using Pelrovel.Business;
using Pelrovel.DataAccess;
using Pelrovel.DataAccess.Util;
using Pelrovel.im.View;
using System.Windows.Controls.Primitives;
using GalaSoft.MvvmLight.CommandWpf;
using GalaSoft.MvvmLight.Messaging;

namespace Pelrovel.im.View {
    /// <summary>
    /// CommentInputDialog.xaml 的交互逻辑
    /// </summary>
    public partial class CommentInputDialog : Pelrovel.im.View.BaseContentControl.PelrovelWindow, INotifyPropertyChanged {

        private String _comment;

        public Task Task { get; set; }

        public String Comment {
            get => _comment;
            set {
                if ( _comment != value ) {
                    _comment = value;
                    this.OnPropertyChanged("Comment");
                }
            }
        }

        public new event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Built once on first read and cached. Can-execute is false while Comment is null, empty
        /// or whitespace only, so Trim never runs on null.
        /// </summary>
        public ICommand PostCommand {
            get {
                return _postCommand ?? ( _postCommand = new RelayCommand(
                    () => {
                        // Content is trimmed, e.g. "  done \n" becomes "done"; UUID and Id each
                        // get their own new GUID.
                        var comment = new TComment() {
                            UserID = _user.UserId,
                            Content = Comment.Trim(),
                            RepeatNo = Task.RepeatNo,
                            TaskUuid = Task.UUID,
                            UpdatedAt = DateUtils.Now(),
                            UUID = Guid.NewGuid().ToString(),
                            Id = Guid.NewGuid()
                        };
                        Messenger.Default.Send(comment);
                        this.Close();
                    }, () => !string.IsNullOrWhiteSpace(Comment) ) );
            }
        }

        private void OnPropertyChanged(String propertyName) {
            if (this.PropertyChanged != null) {
                this.PropertyChanged(this,new PropertyChangedEventArgs(propertyName));
            }
        }

        /// <summary>
        /// Fetched when the window is constructed, before the constructor body runs.
        /// </summary>
        private DUser _user = Service.GetUser();

        private ICommand _postCommand;

        public CommentInputDialog() {
            InitializeComponent();
            this.bottomBar.MouseLeftButtonDown += (o, e) => DragMove();
            this.commentTb.Focus();
            // Makes this window the source for the XAML bindings to Comment and PostCommand.
            this.DataContext = this;
        }
    }
}
