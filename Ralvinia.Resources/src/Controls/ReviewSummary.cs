/*
 * A WPF templated control that collects a five-star rating and a summary text, then hands both to
 * a bound save command. OnApplyTemplate finds the named template parts, hooks their events, loads
 * the lit and unlit star images and repaints the stars for any score already set. Hovering over a
 * star previews a rating, leaving restores the stars from CurrentScore, and clicking commits a new
 * CurrentScore. The Save button and Ctrl+S both run one handler that sends the trimmed summary and
 * the score to SaveCommand. The handlers use the buttons and images that OnApplyTemplate stores in
 * fields, so they depend on that method having run first.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Collections.Generic;
using GalaSoft.MvvmLight.Command;

namespace Ralvinia.Resources.Controls
{
    /// <summary>
    /// This declares PART_ReviewSummary, but OnApplyTemplate looks up PART_ScrollViewer,
    /// PART_SaveButton, PART_ScoreImage_1 to _5, PART_ShowTask and PART_SummaryInfo. A template
    /// must use those names for its parts to be wired up.
    /// </summary>
    [TemplatePart(Name = "PART_ReviewSummary", Type = typeof(UIElement))]
    public class ReviewSummary : ItemsControl
    {
        private ScrollViewer _scrollViewer;
        /// <summary>
        /// These are the five star buttons. The number in each name is the score that a click on it
        /// commits. Every button from 1 up to the current score shows the lit image.
        /// </summary>
        private ImageButton btnScore_1;
        private ImageButton btnScore_2;
        private ImageButton btnScore_3;
        private ImageButton btnScore_4;
        private ImageButton btnScore_5;
        /// <summary>
        /// This is the summary box from PART_SummaryInfo. Its trimmed text is the first value that
        /// save sends, and save does nothing while this field is null.
        /// </summary>
        private System.Windows.Controls.TextBox txtSummaryInfo;
        /// <summary>
        /// Both images are built in OnApplyTemplate and shared by all five buttons. A star's state
        /// is simply which of the two images is its ImageSource.
        /// </summary>
        private System.Windows.Media.Imaging.BitmapImage imgScoreOn;
        private System.Windows.Media.Imaging.BitmapImage imgScoreOff;

        public static readonly DependencyProperty NotesProperty =
            DependencyProperty.Register("Notes", typeof(string), typeof(ReviewSummary), new PropertyMetadata(string.Empty));

        /// <summary>
        /// Clicks set this rating to a value from 1 to 5. The painting code treats 0 and any value
        /// outside 1 to 5 as no stars lit.
        /// </summary>
        public static readonly DependencyProperty CurrentScoreProperty =
            DependencyProperty.Register("CurrentScore", typeof(int), typeof(ReviewSummary), new PropertyMetadata(null));
        
        public static readonly DependencyProperty IsShowChartProperty =
            DependencyProperty.Register("IsShowChart", typeof(bool), typeof(ReviewSummary), new PropertyMetadata(null));

        public static readonly DependencyProperty DataSourceProperty =
            DependencyProperty.Register("DataSource", typeof(System.Collections.ObjectModel.ObservableCollection<object>), typeof(ReviewSummary), new PropertyMetadata(null));

        public static readonly DependencyProperty CurrSummaryInfoProperty =
            DependencyProperty.Register("CurrSummaryInfo", typeof(string), typeof(ReviewSummary), new PropertyMetadata(null));

        /// <summary>
        /// The summary box handler sets this on every text change, to true when the trimmed text is
        /// empty and to false otherwise.
        /// </summary>
        public static readonly DependencyProperty IsAlertMsgVisibleProperty =
            DependencyProperty.Register("IsAlertMsgVisible", typeof(bool), typeof(ReviewSummary), new PropertyMetadata(null));

        public static readonly DependencyProperty IsLoadChartFailedProperty =
            DependencyProperty.Register("IsLoadChartFailed", typeof(bool), typeof(ReviewSummary), new PropertyMetadata(null));
        
        /// <summary>
        /// Clicks on PART_ShowTask flip this value, and every template application resets it to
        /// true.
        /// </summary>
        public static readonly DependencyProperty IsShowTaskProperty =
            DependencyProperty.Register("IsShowTask", typeof(bool), typeof(ReviewSummary), new PropertyMetadata(null));

        public static readonly DependencyProperty CompletedCommandProperty =
            DependencyProperty.Register("CompletedCommand", typeof(System.Windows.Input.ICommand), typeof(ReviewSummary), new PropertyMetadata(null));

        /// <summary>
        /// Save executes this command with a List&lt;string&gt; that holds the summary text and the
        /// score.
        /// </summary>
        public static readonly DependencyProperty SaveCommandProperty =
            DependencyProperty.Register("SaveCommand", typeof(System.Windows.Input.ICommand), typeof(ReviewSummary), new PropertyMetadata(null));

        /// <summary>
        /// Overriding the default style key makes WPF look up the style, and so the template,
        /// registered for the ReviewSummary type rather than the ItemsControl one.
        /// </summary>
        static ReviewSummary()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(ReviewSummary), new FrameworkPropertyMetadata(typeof(ReviewSummary)));
        }

        /// <summary>
        /// These CLR wrappers only forward to GetValue and SetValue. Bindings, styles and
        /// animations set the dependency properties directly and never pass through them, so logic
        /// added to a setter here would not run in those cases.
        /// </summary>
        public bool IsShowTask
        {
            get { return (bool)GetValue(IsShowTaskProperty); }
            set { SetValue(IsShowTaskProperty, value); }
        }

        public bool IsShowChart
        {
            get { return (bool)GetValue(IsShowChartProperty); }
            set { SetValue(IsShowChartProperty, value); }
        }

        public int CurrentScore
        {
            get { return (int)GetValue(CurrentScoreProperty); }
            set { SetValue(CurrentScoreProperty, value); }
        }

        public System.Collections.ObjectModel.ObservableCollection<object> DataSource
        {
            get { return (System.Collections.ObjectModel.ObservableCollection<object>)GetValue(DataSourceProperty); }
            set { SetValue(DataSourceProperty, value); }
        }

        public string Notes
        {
            get { return (string)GetValue(NotesProperty); }
            set { SetValue(NotesProperty, value); }
        }
        
        public bool IsLoadChartFailed
        {
            get { return (bool)GetValue(IsLoadChartFailedProperty); }
            set { SetValue(IsLoadChartFailedProperty, value); }
        }

        public bool IsAlertMsgVisible
        {
            get { return (bool)GetValue(IsAlertMsgVisibleProperty); }
            set { SetValue(IsAlertMsgVisibleProperty, value); }
        }

        public string CurrSummaryInfo
        {
            get { return (string)GetValue(CurrSummaryInfoProperty); }
            set { SetValue(CurrSummaryInfoProperty, value); }
        }

        public System.Windows.Input.ICommand SaveCommand
        {
            get { return (System.Windows.Input.ICommand)GetValue(SaveCommandProperty); }
            set { SetValue(SaveCommandProperty, value); }
        }

        public System.Windows.Input.ICommand CompletedCommand
        {
            get { return (System.Windows.Input.ICommand)GetValue(CompletedCommandProperty); }
            set { SetValue(CompletedCommandProperty, value); }
        }

        /// <summary>
        /// The parts are wired in this order: save button, score buttons, star images, key handler,
        /// show-task label, summary box, and finally the initial star painting. That painting has
        /// to come last because it needs both the buttons and the images in place.
        /// </summary>
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            
            var mainWindow = System.Windows.Application.Current.MainWindow;
            
            _scrollViewer = GetTemplateChild("PART_ScrollViewer") as ScrollViewer;

            // The save button and PART_ShowTask are used without a null check, unlike the score
            // buttons and the summary box, so the template is expected to contain both as the
            // stated types.
            var btnSave = GetTemplateChild("PART_SaveButton") as System.Windows.Controls.Button;
            btnSave.Click += btnSave_Click;
            
            // 初始化
            btnScore_1 = GetTemplateChild("PART_ScoreImage_1") as ImageButton;
            // A missing score button is skipped here. However, the painting code below and in the
            // mouse handlers sets ImageSource on all five buttons, so in practice the template
            // needs all five score parts.
            if (btnScore_1 != null)
            {
                btnScore_1.Click += btnScore_Click;
                btnScore_1.MouseEnter += btnScore_MouseEnter;
                btnScore_1.MouseLeave += btnScore_MouseLeave;
            }

            btnScore_2 = GetTemplateChild("PART_ScoreImage_2") as ImageButton;
            if (btnScore_2 != null)
            {
                btnScore_2.Click += btnScore_Click;
                btnScore_2.MouseEnter += btnScore_MouseEnter;
                btnScore_2.MouseLeave += btnScore_MouseLeave;
            }

            btnScore_3 = GetTemplateChild("PART_ScoreImage_3") as ImageButton;
            if (btnScore_3 != null)
            {
                btnScore_3.Click += btnScore_Click;
                btnScore_3.MouseEnter += btnScore_MouseEnter;
                btnScore_3.MouseLeave += btnScore_MouseLeave;
            }

            btnScore_4 = GetTemplateChild("PART_ScoreImage_4") as ImageButton;
            if (btnScore_4 != null)
            {
                btnScore_4.Click += btnScore_Click;
                btnScore_4.MouseEnter += btnScore_MouseEnter;
                btnScore_4.MouseLeave += btnScore_MouseLeave;
            }

            btnScore_5 = GetTemplateChild("PART_ScoreImage_5") as ImageButton;
            if (btnScore_5 != null)
            {
                btnScore_5.Click += btnScore_Click;
                btnScore_5.MouseEnter += btnScore_MouseEnter;
                btnScore_5.MouseLeave += btnScore_MouseLeave;
            }

            // Both images load from pack URIs inside the Ralvinia.Resources assembly. The "on"
            // image marks stars up to the score and the "off" image marks the rest.
            imgScoreOn = new System.Windows.Media.Imaging.BitmapImage();
            imgScoreOn.BeginInit();
            imgScoreOn.UriSource = new Uri("pack://application:,,,/Ralvinia.Resources;component/Images/DailyReview/icon_start_on.png");
            imgScoreOn.EndInit();
            imgScoreOff = new System.Windows.Media.Imaging.BitmapImage();
            imgScoreOff.BeginInit();
            imgScoreOff.UriSource = new Uri("pack://application:,,,/Ralvinia.Resources;component/Images/DailyReview/icon_start_off.png");
            imgScoreOff.EndInit();

            // KeyDown bubbles up from focused children, so pressing Ctrl+S while typing in the
            // summary box also reaches this handler.
            KeyDown += ReviewSummary_KeyDown;

            TextBlock tbShowTask = GetTemplateChild("PART_ShowTask") as TextBlock;
            tbShowTask.MouseLeftButtonDown += tbShowTask_MouseLeftButtonDown;
            // Starting at true matches the toggle handler: the first click on the label writes the
            // show text and sets this to false.
            IsShowTask = true;

            txtSummaryInfo = GetTemplateChild("PART_SummaryInfo") as System.Windows.Controls.TextBox;          
            // Only a summary box that was found gets the handler, so IsAlertMsgVisible keeps
            // whatever value it already has when the part is absent.
            if (txtSummaryInfo != null)
                txtSummaryInfo.TextChanged += txtSummaryInfo_TextChanged;

            // This repaints the stars for a score set before the template was applied. For
            // example, a bound CurrentScore of 3 lights buttons 1 to 3 and dims 4 and 5. A score
            // of 0 skips the block and leaves the images as the template defines them.
            if (CurrentScore != 0)
            {
                switch (CurrentScore)
                {
                    case 0:
                        btnScore_1.ImageSource = imgScoreOff;
                        btnScore_2.ImageSource = imgScoreOff;
                        btnScore_3.ImageSource = imgScoreOff;
                        btnScore_4.ImageSource = imgScoreOff;
                        btnScore_5.ImageSource = imgScoreOff;
                        break;
                    case 1:
                        btnScore_1.ImageSource = imgScoreOn;
                        btnScore_2.ImageSource = imgScoreOff;
                        btnScore_3.ImageSource = imgScoreOff;
                        btnScore_4.ImageSource = imgScoreOff;
                        btnScore_5.ImageSource = imgScoreOff;
                        break;
                    case 2:
                        btnScore_1.ImageSource = imgScoreOn;
                        btnScore_2.ImageSource = imgScoreOn;
                        btnScore_3.ImageSource = imgScoreOff;
                        btnScore_4.ImageSource = imgScoreOff;
                        btnScore_5.ImageSource = imgScoreOff;
                        break;
                    case 3:
                        btnScore_1.ImageSource = imgScoreOn;
                        btnScore_2.ImageSource = imgScoreOn;
                        btnScore_3.ImageSource = imgScoreOn;
                        btnScore_4.ImageSource = imgScoreOff;
                        btnScore_5.ImageSource = imgScoreOff;
                        break;
                    case 4:
                        btnScore_1.ImageSource = imgScoreOn;
                        btnScore_2.ImageSource = imgScoreOn;
                        btnScore_3.ImageSource = imgScoreOn;
                        btnScore_4.ImageSource = imgScoreOn;
                        btnScore_5.ImageSource = imgScoreOff;
                        break;
                    case 5:
                        btnScore_1.ImageSource = imgScoreOn;
                        btnScore_2.ImageSource = imgScoreOn;
                        btnScore_3.ImageSource = imgScoreOn;
                        btnScore_4.ImageSource = imgScoreOn;
                        btnScore_5.ImageSource = imgScoreOn;
                        break;
                    // Out-of-range scores such as 7 or -1 land here, and all five stars show the
                    // unlit image.
                    default:
                        btnScore_1.ImageSource = imgScoreOff;
                        btnScore_2.ImageSource = imgScoreOff;
                        btnScore_3.ImageSource = imgScoreOff;
                        btnScore_4.ImageSource = imgScoreOff;
                        btnScore_5.ImageSource = imgScoreOff;
                        break;
                }
            }


        }

        /// <summary>
        /// Whitespace-only text counts as empty: "   " trims to "" and sets the flag, while " a "
        /// clears it. The handler runs on every text change, so the flag follows the box as the
        /// user types.
        /// </summary>
        private void txtSummaryInfo_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (string.IsNullOrEmpty(txtSummaryInfo.Text.Trim()))
                IsAlertMsgVisible = true;
            else
                IsAlertMsgVisible = false;
        }

        /// <summary>
        /// This toggles task visibility and relabels the clicked TextBlock. The label is chosen
        /// from the state before the flip, so while tasks are shown a click writes the
        /// DailyReview_ShowTask text and then sets IsShowTask to false. FindResource throws if
        /// either key cannot be found in the resource lookup chain.
        /// </summary>
        void tbShowTask_MouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            TextBlock textBlock = sender as TextBlock;
            if (IsShowTask)
            {
                textBlock.Text = this.FindResource("DailyReview_ShowTask").ToString();
            }
            else
            {
                textBlock.Text = this.FindResource("DailyReview_HideTask").ToString();
            }
            IsShowTask = !IsShowTask;
        }

        /// <summary>
        /// The modifier test masks out Control from the current modifiers, so Ctrl+Shift+S also
        /// saves, while S alone does not.
        /// </summary>
        void ReviewSummary_KeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            if ((e.Key == System.Windows.Input.Key.S) &&
                (System.Windows.Input.Keyboard.Modifiers & System.Windows.Input.ModifierKeys.Control) == System.Windows.Input.ModifierKeys.Control)//按下ctrl+S
            {
                // btnSave_Click ignores its sender and event arguments, so passing null for both
                // is enough to reuse it.
                btnSave_Click(null, null);
            }
        }

        /// <summary>
        /// This ends a hover preview by repainting all five stars from CurrentScore, which returns
        /// them to the committed rating. For example, with CurrentScore 2, leaving star 5 leaves
        /// stars 1 and 2 lit and 3 to 5 dim. Right after a click, the committed rating is the score
        /// that click just set.
        /// </summary>
        void btnScore_MouseLeave(object sender, System.Windows.Input.MouseEventArgs e)
        {
            var img = sender as ImageButton;
            // Here case 0 and default paint the same thing, so a rating of none and any
            // out-of-range value both show five unlit stars.
            switch (CurrentScore)
            {
                case 0:
                    btnScore_1.ImageSource = imgScoreOff;
                    btnScore_2.ImageSource = imgScoreOff;
                    btnScore_3.ImageSource = imgScoreOff;
                    btnScore_4.ImageSource = imgScoreOff;
                    btnScore_5.ImageSource = imgScoreOff;
                    break;
                case 1:
                    btnScore_1.ImageSource = imgScoreOn;
                    btnScore_2.ImageSource = imgScoreOff;
                    btnScore_3.ImageSource = imgScoreOff;
                    btnScore_4.ImageSource = imgScoreOff;
                    btnScore_5.ImageSource = imgScoreOff;
                    break;
                case 2:
                    btnScore_1.ImageSource = imgScoreOn;
                    btnScore_2.ImageSource = imgScoreOn;
                    btnScore_3.ImageSource = imgScoreOff;
                    btnScore_4.ImageSource = imgScoreOff;
                    btnScore_5.ImageSource = imgScoreOff;
                    break;
                case 3:
                    btnScore_1.ImageSource = imgScoreOn;
                    btnScore_2.ImageSource = imgScoreOn;
                    btnScore_3.ImageSource = imgScoreOn;
                    btnScore_4.ImageSource = imgScoreOff;
                    btnScore_5.ImageSource = imgScoreOff;
                    break;
                case 4:
                    btnScore_1.ImageSource = imgScoreOn;
                    btnScore_2.ImageSource = imgScoreOn;
                    btnScore_3.ImageSource = imgScoreOn;
                    btnScore_4.ImageSource = imgScoreOn;
                    btnScore_5.ImageSource = imgScoreOff;
                    break;
                case 5:
                    btnScore_1.ImageSource = imgScoreOn;
                    btnScore_2.ImageSource = imgScoreOn;
                    btnScore_3.ImageSource = imgScoreOn;
                    btnScore_4.ImageSource = imgScoreOn;
                    btnScore_5.ImageSource = imgScoreOn; 
                    break;
                default:
                    btnScore_1.ImageSource = imgScoreOff;
                    btnScore_2.ImageSource = imgScoreOff;
                    btnScore_3.ImageSource = imgScoreOff;
                    btnScore_4.ImageSource = imgScoreOff;
                    btnScore_5.ImageSource = imgScoreOff; 
                    break;
            }
        }

        /// <summary>
        /// This previews a rating without touching CurrentScore: the hovered star and every star
        /// before it get the lit image, and the rest get the unlit one. Hovering over star 4, for
        /// example, lights 1 to 4. A sender that is none of the five buttons changes nothing.
        /// </summary>
        void btnScore_MouseEnter(object sender, System.Windows.Input.MouseEventArgs e)
        {
            var currImg = sender as ImageButton;
            if (currImg == btnScore_1)
            {
                currImg.ImageSource = imgScoreOn;
                btnScore_2.ImageSource = imgScoreOff;
                btnScore_3.ImageSource = imgScoreOff;
                btnScore_4.ImageSource = imgScoreOff;
                btnScore_5.ImageSource = imgScoreOff;
            }
            else if (currImg == btnScore_2)
            {
                btnScore_1.ImageSource = imgScoreOn;
                btnScore_2.ImageSource = imgScoreOn;
                btnScore_3.ImageSource = imgScoreOff;
                btnScore_4.ImageSource = imgScoreOff;
                btnScore_5.ImageSource = imgScoreOff;
            }
            else if (currImg == btnScore_3)
            {
                btnScore_1.ImageSource = imgScoreOn;
                btnScore_2.ImageSource = imgScoreOn;
                btnScore_3.ImageSource = imgScoreOn;
                btnScore_4.ImageSource = imgScoreOff;
                btnScore_5.ImageSource = imgScoreOff;
            }
            else if (currImg == btnScore_4)
            {
                btnScore_1.ImageSource = imgScoreOn;
                btnScore_2.ImageSource = imgScoreOn;
                btnScore_3.ImageSource = imgScoreOn;
                btnScore_4.ImageSource = imgScoreOn;
                btnScore_5.ImageSource = imgScoreOff;
            }
            else if (currImg == btnScore_5)
            {
                btnScore_1.ImageSource = imgScoreOn;
                btnScore_2.ImageSource = imgScoreOn;
                btnScore_3.ImageSource = imgScoreOn;
                btnScore_4.ImageSource = imgScoreOn;
                btnScore_5.ImageSource = imgScoreOn;
            }
        }

        /// <summary>
        /// The handler paints the same pattern as the hover preview for the clicked star and then
        /// stores that star's number in CurrentScore. Because the value goes through the dependency
        /// property, a binding on CurrentScore sees it, and the next MouseLeave repaints from it. A
        /// sender that matches no button leaves both the images and the score unchanged.
        /// </summary>
        void btnScore_Click(object sender, RoutedEventArgs e)
        {
            var currImg = sender as ImageButton;
            if (currImg == btnScore_1)
            {
                currImg.ImageSource = imgScoreOn;
                btnScore_2.ImageSource = imgScoreOff;
                btnScore_3.ImageSource = imgScoreOff;
                btnScore_4.ImageSource = imgScoreOff;
                btnScore_5.ImageSource = imgScoreOff;
                CurrentScore = 1;
            }
            else if (currImg == btnScore_2)
            {
                btnScore_1.ImageSource = imgScoreOn;
                btnScore_2.ImageSource = imgScoreOn;
                btnScore_3.ImageSource = imgScoreOff;
                btnScore_4.ImageSource = imgScoreOff;
                btnScore_5.ImageSource = imgScoreOff;
                CurrentScore = 2;
            }
            else if (currImg == btnScore_3)
            {
                btnScore_1.ImageSource = imgScoreOn;
                btnScore_2.ImageSource = imgScoreOn;
                btnScore_3.ImageSource = imgScoreOn;
                btnScore_4.ImageSource = imgScoreOff;
                btnScore_5.ImageSource = imgScoreOff;
                CurrentScore = 3;
            }
            else if (currImg == btnScore_4)
            {
                btnScore_1.ImageSource = imgScoreOn;
                btnScore_2.ImageSource = imgScoreOn;
                btnScore_3.ImageSource = imgScoreOn;
                btnScore_4.ImageSource = imgScoreOn;
                btnScore_5.ImageSource = imgScoreOff;
                CurrentScore = 4;
            }
            else if (currImg == btnScore_5)
            {
                btnScore_1.ImageSource = imgScoreOn;
                btnScore_2.ImageSource = imgScoreOn;
                btnScore_3.ImageSource = imgScoreOn;
                btnScore_4.ImageSource = imgScoreOn;
                btnScore_5.ImageSource = imgScoreOn;
                CurrentScore = 5;
            }
        }

        /// <summary>
        /// The guard means nothing happens when no command is bound or the summary box was not
        /// found. IsAlertMsgVisible is not consulted here, so an empty summary is still sent.
        /// </summary>
        void btnSave_Click(object sender, RoutedEventArgs e)
        {
            if (SaveCommand != null && txtSummaryInfo != null)
            {
                // The list order is fixed: trimmed summary first, then the score. With text "
                // Good day " and score 4, the command receives "Good day" and "4".
                var queryParams = new List<string>();
                queryParams.Add(txtSummaryInfo.Text.Trim());
                // The score is passed as its decimal string, so a receiver has to parse it back
                // into a number.
                queryParams.Add(CurrentScore.ToString());
                SaveCommand.Execute(queryParams);
            }
        }




    }
}
