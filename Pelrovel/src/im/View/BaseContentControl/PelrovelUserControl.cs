/*
 * As each derived control begins initialization, sets its font family from the CurrentFontOption
 * resource, logging any exception instead of letting it escape.
 */
using NLog;
using System;
using System.Linq;
using System.Windows.Controls;
using System.Windows;
using System.Windows.Media;
namespace Pelrovel.im.View.BaseContentControl
{
	public class PelrovelUserControl : UserControl
	{
		public override void BeginInit()
		{
			base.BeginInit();
			try
			{
				object fontResource = TryFindResource("CurrentFontOption");
				if (fontResource != null && !String.IsNullOrEmpty(fontResource.ToString()))
				{
					var font = new FontFamily(fontResource.ToString());
					// Applied only when the named font is an installed system family; otherwise
					// the inherited font stays.
					if (Fonts.SystemFontFamilies.Contains(font))
						this.FontFamily = new FontFamily(fontResource.ToString());
				}
			}
			catch(Exception exc)
			{
				Logger logger = LogManager.GetCurrentClassLogger();
				if (logger != null)
					logger.ErrorException("Set font family error.", exc);
			}
		}
	}
}
