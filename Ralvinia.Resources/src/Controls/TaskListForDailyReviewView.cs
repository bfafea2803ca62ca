/*
 * Provides a templated ItemsControl whose only code points its default style key at its own type,
 * so its look comes from the theme style for that type.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace Ralvinia.Resources.Controls
{
    [TemplatePart(Name = "PART_TaskListForDailyReviewView", Type = typeof(ScrollViewer))]            
    public class TaskListForDailyReviewView : ItemsControl
    {
        static TaskListForDailyReviewView()
        {
            FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof(TaskListForDailyReviewView), new FrameworkPropertyMetadata(typeof(TaskListForDailyReviewView)));
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
        }
    }
}
