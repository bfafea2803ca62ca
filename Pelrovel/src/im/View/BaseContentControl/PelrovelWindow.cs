using System.Windows;
namespace Pelrovel.im.View.BaseContentControl
{
	/// <summary>
	/// Base window of the dialogs in View/ and Presentation/View.
	/// </summary>
	public class PelrovelWindow : Window
	{
	}
}
