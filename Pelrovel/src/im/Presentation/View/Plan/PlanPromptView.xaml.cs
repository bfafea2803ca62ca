/*
 * Answers the daily plan prompt through the shared ViewModelHelper.PelrovelCache. Later sets
 * Plan_Delay_Mins and clears DailyPlanIsOver. No more prompts sets DailyPlanIsOver. Start now
 * opens a DailyPlanView on DailyPlanViewModel.Instance. Every button closes the prompt.
 */
using ViewModelHelper = Pelrovel.im.Application.ViewModel.ViewModelHelper;
using System;
using System.Windows;

namespace Pelrovel.im.Presentation.View.Plan
{
    /// <summary>
    /// The daily plan prompt: plan now, remind again later, or no more prompts today.
    /// </summary>
    public partial class PlanPromptView : Window
    {
        public PlanPromptView()
        {
            InitializeComponent();
        }

        private void LaterBtn_Click(object sender, RoutedEventArgs e)
        {
            // The delay is the minutes from DailyPlanTime to now, rounded by Convert.ToInt32, plus
            // five. At 09:10 with DailyPlanTime 09:00 it is 15.
            ViewModelHelper.PelrovelCache.Plan_Delay_Mins = Convert.ToInt32((DateTime.Now.TimeOfDay - ViewModelHelper.PelrovelCache.DailyPlanTime).TotalMinutes) + 5;
            ViewModelHelper.PelrovelCache.DailyPlanIsOver = false;
            this.Close();
        }

        private void NoMorePromptBtn_Click(object sender, RoutedEventArgs e)
        {
            ViewModelHelper.PelrovelCache.DailyPlanIsOver = true;
            this.Close();
        }

        private void StartNowBtn_Click(object sender, RoutedEventArgs e)
        {
            var planView = new DailyPlanView();
            planView.DataContext = ViewModel.DailyPlanViewModel.Instance;
            this.Close();
            planView.Show();
        }
    }
}
