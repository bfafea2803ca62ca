using System;
using System.Windows;

namespace Pelrovel.im.Presentation.View.Review
{
    /// <summary>
    /// Asks whether to review a past day that was planned and never reviewed.
    /// </summary>
    public partial class DailyReviewHistoryReminderView : Window
    {
        public DailyReviewHistoryReminderView()
        {
            InitializeComponent();
        }

        public DateTime ReviewDate { get; set; }

        private void ReviewNowBtn_Click(object sender, RoutedEventArgs e)
        {
            var reviewView = new DailyReviewView();
            reviewView.DataContext = ViewModel.DailyReviewViewModel.CreateInstance(ReviewDate.Date);
            this.Close();
            reviewView.Show();
        }
    }
}
