/*
 * Each handler answers the daily review prompt and then closes it. Later and skip write their
 * choice to the shared ViewModelHelper.PelrovelCache. Start builds the review window and its view
 * model for today.
 */
using ViewModelHelper = Pelrovel.im.Application.ViewModel.ViewModelHelper;
using System;
using System.Windows;
using System.Windows.Controls;

namespace Pelrovel.im.Presentation.View.Review
{
    /// <summary>
    /// Interaction logic for DailyReviewPromptView.xaml
    /// </summary>
    public partial class DailyReviewPromptView : Window
    {
        public DailyReviewPromptView()
        {
            InitializeComponent();
        }

        private void LaterBtn_Click_1(object sender, RoutedEventArgs e)
        {
            // The delay is the whole minutes already past DailyReviewingTime plus five. For
            // example, a time of 20:00 clicked at 20:12:40 gives 12.67, Convert.ToInt32 rounds
            // that to 13, and the delay is 18.
            ViewModelHelper.PelrovelCache.Review_Delay_Mins = Convert.ToInt32((DateTime.Now.TimeOfDay - ViewModelHelper.PelrovelCache.DailyReviewingTime).TotalMinutes) + 5;
            // This clears the over flag, the opposite of what the skip button sets.
            ViewModelHelper.PelrovelCache.DailyReviewIsOver = false;
            this.Close();
        }

        private void NoMorePromptBtn_Click_1(object sender, RoutedEventArgs e)
        {
            ViewModelHelper.PelrovelCache.DailyReviewIsOver = true;
            this.Close();
        }

        private void StartNowBtn_Click_1(object sender, RoutedEventArgs e)
        {
            var reviewView = new DailyReviewView();
            // DateTime.Now.Date drops the time of day, so the view model is keyed to today's date
            // only.
            var vm = ViewModel.DailyReviewViewModel.CreateInstance(DateTime.Now.Date);
            reviewView.DataContext = vm;
            // The prompt closes before the review window is shown.
            this.Close();
            reviewView.Show();
        }
    }
}
