/*
 * Collects the details for offline registration. On load it shows the machine's physical address
 * and a redirect link built from it, which the user can open in a browser or copy.
 * ValidateRegistration passes the trimmed mail address and product key to the product assembly.
 */
using System;
using System.Windows.Forms;
using Solveto.Properties;
using System.Net.NetworkInformation;

namespace Solveto.Windows.Forms
{
	public partial class OfflineKeyControl:UserControl
	{
		private Uri _OfflineKeyUri;

		public OfflineKeyControl()
		{
			InitializeComponent();
		}

		protected override void OnLoad(EventArgs e)
		{
			// At design time the fields keep their designer text and no product data is read.
			if(!DesignMode)
			{
				ProductAssembly pa = ProductAssembly.Default;
				Logging.Assert(pa != null, "ProductAssembly");
				string mid = ProductAssembly.GetPhysicalAddress();
				_MacAddress.Text = mid;
				_OfflineKeyUri = pa.GetRedirUri("OfflineKey", "mid=" + mid);
				_OfflineKeyLink.Text = _OfflineKeyUri.ToString();
				_MailAddress.Focus();
			}
			base.OnLoad(e);//ハンドラ追加前に呼ぶとフォームのOnLoadが先に呼ばれるため。
		}

		private void OnCopyUrlToClipboard(object sender, EventArgs e)
		{
			// This copies the link's text, which OnLoad set to the same URI that clicking opens.
			Clipboard.SetDataObject(_OfflineKeyLink.Text);
		}

		private void OnOfflineKeyLinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
		{
			Solveto.Win32.WebBrowserWindow.GoToWeb(_OfflineKeyUri);
		}

		public void ValidateRegistration()
		{
			ProductAssembly pa = ProductAssembly.Default;
			Logging.Assert(pa != null, "ProductAssembly");
			pa.ValidateRegistration(_MailAddress.Text.Trim(), "", _ProductKey.Text.Trim());
		}
	}
}
