/*
 * Code-behind for a popup dialog that only loads its XAML content, passing three false flags to
 * the base dialog.
 */
using Pair = System.Collections.Generic.KeyValuePair<string, string>;

using System.Collections.Generic;
using System.Windows.Controls;

namespace GalvaRia.UI
{
	public partial class AcknowledgementsDlg : Shared.UI.PopupDialog
	{
		public AcknowledgementsDlg() : base(false, false, false)
		{
			this.InitializeComponent();
		}
	}
}
