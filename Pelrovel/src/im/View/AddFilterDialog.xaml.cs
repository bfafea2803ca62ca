/*
 * Collects a name for a new filter box and saves the box from the AdvancedFilterViewModel in
 * DataContext, or hands that DataContext to an AdvancedFilterDialog. Saving checks the name
 * against all user boxes, then sends a Box through the default messenger and closes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using Pelrovel.Business;
using Pelrovel.im.ViewModel;
using Pelrovel.im.View.BaseContentControl;
using GalaSoft.MvvmLight.Messaging;
using Pelrovel.DataAccess;
namespace Pelrovel.im.View
{
	/// <summary>
	/// AddFilterDialog.xaml 的交互逻辑
	/// </summary>
	public partial class AddFilterDialog : PelrovelWindow
	{
		public AddFilterDialog()
		{
			this.InitializeComponent();
		}

		private void cancelBtn_Click(object sender, RoutedEventArgs e)
		{
			this.Close();
		}

		private void this_Activated(object sender, EventArgs e)
		{
			MainWindow owner = this.Owner as MainWindow;
			this.contextTb.Focus();
			this.contextTb.SelectAll();
			// The owner's foreBorder is made visible on every activation; nothing in this dialog
			// hides it again.
			owner.foreBorder.Visibility = Visibility.Visible;
		}

		private void Border_MouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
		{
			this.DragMove();
		}

		private void Button_Click(object sender, RoutedEventArgs e)
		{
			AdvancedFilterDialog dialog = new AdvancedFilterDialog();
			dialog.DataContext = this.DataContext;
			// The owner is set before closing so the new dialog is modal to the same window.
			dialog.Owner = this.Owner;
			this.Close();
			dialog.ShowDialog();
		}

		private void btnSave_Click(object sender, RoutedEventArgs e)
		{
			if (string.IsNullOrWhiteSpace(this.contextTb.Text)) return;
			List<Box> boxes = Service.GetAllUserBoxes();
			// Names match exactly and case-sensitively; on a duplicate a message is sent and the
			// dialog stays open.
			if (boxes.Any(b => b.Name == this.contextTb.Text))
			{
				Messenger.Default.Send<string>(App.Message("Advanced_FilterBoxNameExists"));
				return;
			}
			AdvancedFilterViewModel model = this.DataContext as AdvancedFilterViewModel;
			if (model != null)
			{
				Box box = model.Options2Box();
				Service.SaveNewUserBox(box);
			}
			// Sent whether or not a box was saved.
			Messenger.Default.Send<Box>(new Box());
			this.Close();
		}

		private void bottomBar_MouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
		{
			DragMove();
		}
	}
}
