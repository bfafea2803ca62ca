using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using GalaSoft.MvvmLight.Messaging;
using Pelrovel.Business;
using Pelrovel.DataAccess;
using Pelrovel.im.View.BaseContentControl;
using Pelrovel.im.ViewModel;

namespace Pelrovel.im.View
{
    /// <summary>
    /// Edits the conditions, grouping and order of a saved filter (AdvancedFilterViewModel). An
    /// edited filter is saved here; a new one is named and saved in AddFilterDialog.
    /// </summary>
    public partial class AdvancedFilterDialog : PelrovelWindow
    {
        public AdvancedFilterDialog()
        {
            InitializeComponent();
        }

        private void SaveBtn_Click(object sender, RoutedEventArgs e)
        {
            AdvancedFilterViewModel model = this.DataContext as AdvancedFilterViewModel;
            if (model == null)
                return;

            if (string.IsNullOrWhiteSpace(model.FilterName) || Service.GetUserBoxByName(model.FilterName) == null)
            {
                AddFilterDialog dialog = new AddFilterDialog();
                dialog.DataContext = model;
                dialog.Owner = this.Owner;
                this.Close();
                dialog.ShowDialog();
                return;
            }

            Service.UpdateNewUserBox(model.Options2Box());
            Messenger.Default.Send<Box>(new Box());
            this.Close();
        }
    }

    /// <summary>
    /// Between a key of Keys (GroupOption, OrderOption ...) and its index in the list of texts.
    /// </summary>
    public class KeyIndexConverter : IValueConverter
    {
        public string[] Keys { get; set; }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return Array.IndexOf(Keys, value as string);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            int index = (int)value;
            return index < 0 ? Binding.DoNothing : Keys[index];
        }
    }
}
