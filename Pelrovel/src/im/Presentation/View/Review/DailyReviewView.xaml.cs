/*
 * This is the code-behind for the review window. It keeps focus on the spend-time control, closes
 * when a CloseReviewViewMessage arrives through the MVVM Light messenger, and guards closing. The
 * close button and Escape both go through CloseBtn_Click. That method reads the DataContext as a
 * DailyReviewViewModel and checks whether the opened view is a summary step left empty.
 */
using Pelrovel.im.Application.Messages.ReviewingMessage;
using Pelrovel.im.Presentation.View;
using Pelrovel.im.ViewModel;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Pelrovel.im.Presentation.View.Review
{
    /// <summary>
    /// Interaction logic for DailyReviewView.xaml
    /// </summary>
    public partial class DailyReviewView
    {
        public DailyReviewView()
        {
            InitializeComponent();
           
            this.Loaded += DailyReviewView_Loaded;

            // Any CloseReviewViewMessage sent on the default messenger closes this window, with
            // this window as recipient.
            GalaSoft.MvvmLight.Messaging.Messenger.Default.Register<CloseReviewViewMessage>(this,
                     delegate { this.Close(); });

        }


        void DailyReviewView_Loaded(object sender, RoutedEventArgs e)
        {
            this.spendControl.IsFocus = true;
        }

        private void SetFocus(object sender, RoutedEventArgs e)
        {
            // Setting IsFocus false then true gives the control a change even when it was already
            // true, so focus returns after the navigation buttons are clicked.
            this.spendControl.IsFocus = false;
            this.spendControl.IsFocus = true;
        }

        private void CloseBtn_Click(object sender, RoutedEventArgs e)
        {
            var vm = this.DataContext as DailyReviewViewModel;
            // Any other step, or a DataContext that is not a DailyReviewViewModel, closes at once.
            if (vm != null && vm.IsSummaryView)
            {
                var svm = vm.OpenedView as DailyReviewSummaryViewModel;
                if (svm != null)
                {
                    // Closing is blocked only when the summary is blank or whitespace and the
                    // score is zero. Either one given lets the window close.
                    if (string.IsNullOrWhiteSpace(svm.CurrSummaryInfo) && svm.Score == 0)
                    {
                        svm.IsAlertMsgVisible = true;
                        return;
                    }
                    else
                    {
                        this.Close();
                    }
                }
                else
                {
                    this.Close();
                }
            }
            else
            {
                this.Close();
            }
        }

        protected override void OnClosed(EventArgs e)
        {
            GalaSoft.MvvmLight.Messaging.Messenger.Default.Unregister<CloseReviewViewMessage>(this);
            base.OnClosed(e);
        }

        private void this_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key== Key.Escape)
            {
                // The handler never reads its event args, so passing null is harmless here.
                this.CloseBtn_Click(this, null);
            }
        }
    }
}
