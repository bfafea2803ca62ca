/*
 * A Button subclass that adds a bindable ImageSource dependency property for its template to
 * display. The static constructor changes the default style key, so the theme style keyed to
 * ImageButton supplies its look.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace Ralvinia.Resources.Controls
{
    /// <summary>
    /// 图片按钮控件
    /// </summary>
    [TemplatePart(Name = "PART_ImageButton", Type = typeof(UIElement))]
    public class ImageButton : Button
    {
        static ImageButton()
        {
            // Without this override the control would pick up the plain Button style and ignore
            // any ImageButton template.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(ImageButton), new FrameworkPropertyMetadata(typeof(ImageButton)));
        }

        #region 依赖定义
        /// <summary>
        /// 图片源
        /// </summary>
        public static readonly DependencyProperty ImageSourceProperty =
            DependencyProperty.Register("ImageSource", typeof(ImageSource), 
                typeof(ImageButton), new UIPropertyMetadata(null));
        #endregion

        #region 属性定义

        /// <summary>
        /// 图片源
        /// </summary>
        public ImageSource ImageSource
        {
            get { return (ImageSource)GetValue(ImageSourceProperty); }
            set { SetValue(ImageSourceProperty, value); }
        }
        #endregion
    }
}
