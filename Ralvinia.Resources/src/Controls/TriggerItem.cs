/*
 * Carries a long Index and a string TriggerContent as dependency properties for a template or
 * binding to show; Index starts at long.MinValue and TriggerContent at an empty string. It sets no
 * DefaultStyleKey, so it uses the ContentControl style unless a style targets this type.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace Ralvinia.Resources.Controls
{
    public class TriggerItem : ContentControl
    {
        public long Index
        {
            get { return (long)GetValue(IndexProperty); }
            set { SetValue(IndexProperty, value); }
        }
        public static readonly DependencyProperty IndexProperty =
            DependencyProperty.Register("Index", typeof(long), typeof(TriggerItem), new UIPropertyMetadata(long.MinValue));


        public string TriggerContent
        {
            get { return (string)GetValue(TriggerContentProperty); }
            set { SetValue(TriggerContentProperty, value); }
        }
        public static readonly DependencyProperty TriggerContentProperty =
            DependencyProperty.Register("TriggerContent", typeof(string), typeof(TriggerItem), new UIPropertyMetadata(string.Empty));
    }
}
