/*
 * About dialog that shows product details and registration state, and hosts registration steps as
 * pages laid over the main panel. OK depends on context: it validates the offline key page when
 * that page is shown, submits the form in a visible web page, or else acts on the checked radio
 * button. Web pages load in two steps: a local connecting page first, then the real URI once that
 * page completes. Registration state changes reported by ProductAssembly reset the dialog to its
 * starting view.
 */
using System;
using System.Windows.Forms;
using Solveto.Properties;

namespace Solveto.Windows.Forms
{
	public partial class AboutForm : DialogBase
	{
		/// <summary>
		/// Created on first navigation and reused afterwards, until Dispose.
		/// </summary>
		WebBrowser _WebBrowser;
		/// <summary>
		/// Target stored by Navigate; when non-null, the next DocumentCompleted belongs to the
		/// connecting page.
		/// </summary>
		Uri _NextNavigateUriAfterBlank;
		OfflineKeyControl _OfflineKeyControl;

		public AboutForm()
		{
			this.InitializeComponent();
			ProductAssembly.StateChanged += this.OnProductStateChanged;
		}

		protected override void Dispose(bool disposing)
		{
			// The static event holds a reference to this form, so the handler is removed whatever
			// the value of disposing.
			ProductAssembly.StateChanged -= this.OnProductStateChanged;
			if (disposing)
			{
				var webBrowser = _WebBrowser;
				if (null != webBrowser)
				{
					webBrowser.Dispose();
					_WebBrowser = null;
				}
				if (null != this.components)
				{
					this.components.Dispose();
				}
			}
			base.Dispose(disposing);
		}

		protected override void OnLoad(EventArgs e)
		{
			if (!this.DesignMode)
			{
				var p = ProductAssembly.Default;
				Logging.Assert(null != p, "ProductInformation");
				// The resource text serves as a format string, with {0} replaced by the product
				// title.
				this.Text = string.Format(this.Text, p.Title);
				_ProductNameLabel.Text = p.TitleLong;
				_CopyrightLabel.Text = p.Copyright;
				this.UpdateProductState();
			}
			base.OnLoad(e);
		}

		void OnProductStateChanged(object sender, EventArgs e)
		{
			// A disposed form should no longer be subscribed, so it detaches here instead of
			// touching disposed controls.
			if (this.IsDisposed)
			{
				Logging.Fail("Forgot to turn off event listening?");
				ProductAssembly.StateChanged -= this.OnProductStateChanged;
			}
			else
			{
				this.UpdateProductState();
			}
		}

		void UpdateProductState()
		{
			// Hides any overlay page so the radio buttons show again, and re-enables OK, which
			// Navigate disables.
			var webBrowser = _WebBrowser;
			if (null != webBrowser)
			{
				webBrowser.Visible = false;
			}
			var offlineKeyControl = _OfflineKeyControl;
			if (null != offlineKeyControl)
			{
				offlineKeyControl.Visible = false;
			}
			this.EnableOKButton = true;
			var product = ProductAssembly.Default;
			Logging.Assert(null != product, "ProductAssembly");
			_RegisterStateLabel.Text = product.RegistrationStateText;
			var isRegistered = product.IsRegistered;
			_BuyLink.Visible = !isRegistered;
			_RegisterInstructionLabel.Visible = !isRegistered;
			_RegisterButton.Enabled = !isRegistered;
			_OfflineButton.Enabled = !isRegistered;
			_UnregisterButton.Enabled = isRegistered;
			// Resetting to the no-op choice makes the next OK simply close the dialog.
			_NopButton.Checked = true;
		}

		void OnBuyLinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
		{
			try
			{
				ProductAssembly.Default.GoToRedir("Buy");
			}
			catch (Exception ex)
			{
				this.OnError(ex);
			}
		}

		protected override void OnOK(EventArgs e)
		{
			try
			{
				var offlineKeyControl = _OfflineKeyControl;
				if (null != offlineKeyControl && offlineKeyControl.Visible)
				{
					offlineKeyControl.ValidateRegistration();
				}
				else if (this.TryWebBrowserSubmitForm())
				{
					// Submitting the page is the whole action; the dialog stays open.
					;
				}
				else if (_RegisterButton.Checked)
				{
					this.NavigateToProductNameCategory("Register");
				}
				else if (_UnregisterButton.Checked)
				{
					// With the secret key held, Unregister clears local registrations after
					// confirmation instead of opening the web page.
					if (ApplicationHelper.IsSecretKeyPressed)
					{
						if (DialogResult.Yes == MessageBox.Show(this, Resources.RegisterConfirmClear, this.Text, MessageBoxButtons.YesNo, MessageBoxIcon.Question))
						{
							ProductAssembly.Default.ClearRegistrations();
						}
					}
					else
					{
						this.NavigateToProductNameCategory("Unregister");
					}
				}
				else if (_OfflineButton.Checked)
				{
					this.NavigateToOfflineKeyPage();
				}
				else
				{
					// The no-op choice ends here and closes the dialog with OK.
					base.OnOK(e);
				}
			}
			catch (Exception ex)
			{
				this.OnError(ex);
			}
		}

		void AddPage(Control c)
		{
			// Bounds are captured first to check that the page exactly covers the panel it
			// overlays.
			var bounds = _TableLayoutPanel.Bounds;
			this.SuspendLayout();
			try
			{
				this.Controls.Add(c);
				c.Bounds = _TableLayoutPanel.Bounds;
				c.BringToFront();
				c.Focus();
			}
			finally
			{
				this.ResumeLayout();
			}
			Logging.Assert(bounds.Equals(c.Bounds), "Bounds={0} while {1}.Bounds={2}", bounds, c, c.Bounds);
		}

		void NavigateToProductNameCategory(string productNameCategory)
		{
			var product = ProductAssembly.Default;
			Logging.Assert(null != product, "ProductAssembly");
			// The query carries the mail address and the value from GetPhysicalAddress.
			var mid = ProductAssembly.GetPhysicalAddress();
			var uri = ProductAssembly.Default.GetRedirUri(
				productNameCategory,
				"email=" + product.MailAddress,
				"mid=" + mid
			);
			this.Navigate(uri);
		}

		void Navigate(Uri uri)
		{
			var webBrowser = _WebBrowser;
			if (null == webBrowser)
			{
				webBrowser = new WebBrowser();
				_WebBrowser = webBrowser;
				webBrowser.WebBrowserShortcutsEnabled = false;
				webBrowser.ScriptErrorsSuppressed = true;
				webBrowser.IsWebBrowserContextMenuEnabled = false;
				webBrowser.Visible = false;
				webBrowser.Navigating += this.OnWebBrowserNavigating;
				webBrowser.DocumentCompleted += this.OnWebBrowserDocumentCompleted;
				this.AddPage(webBrowser);
			}
			_NextNavigateUriAfterBlank = uri;
			// The connecting HTML loads first; its DocumentCompleted then shows the browser and
			// navigates to the stored URI.
			webBrowser.DocumentText = Resources.ConnectingHtml;
			// In this class, OK becomes enabled again only in UpdateProductState.
			this.EnableOKButton = false;
		}

		bool TryWebBrowserSubmitForm()
		{
			var webBrowser = _WebBrowser;
			if (null == webBrowser || !webBrowser.Visible)
			{
				return false;
			}
			var doc = webBrowser.Document;
			if (null == doc)
			{
				Logging.Fail("WebBrowser.Document");
				return false;
			}
			var forms = doc.GetElementsByTagName("form");
			if (null == forms)
			{
				Logging.Fail("GetElementsByTagName");
				return false;
			}
			Logging.Assert(1 == forms.Count, "Forms.Count={0}", forms.Count);
			// Only the first form is submitted; the loop returns on its first element.
			foreach (HtmlElement form in forms)
			{
				form.InvokeMember("submit");
				return true;
			}
			return false;
		}

		void OnWebBrowserNavigating(object sender, WebBrowserNavigatingEventArgs e)
		{
			try
			{
				var uri = e.Url;
				Logging.Verbose("OnWebBrowserNavigating({0})", uri);
				var w = _WebBrowser;
				Logging.Assert(null != w, "WebBrowser");
				ProductAssembly.Default.OnWebBrowserNavigating(w, e);
			}
			catch (Exception ex)
			{
				this.OnError(ex);
			}
		}

		void OnWebBrowserDocumentCompleted(object sender, WebBrowserDocumentCompletedEventArgs e)
		{
			try
			{
				var uri = e.Url;
				Logging.Verbose("OnWebBrowserDocumentCompleted({0})", uri);
				var w = _WebBrowser;
				Logging.Assert(null != w, "WebBrowser");
				// When the connecting page finishes, the browser is shown and the real navigation
				// starts. The pending URI is cleared so that later completions go to
				// ProductAssembly.
				if (null != _NextNavigateUriAfterBlank)
				{
					Logging.Assert(uri.AbsoluteUri == "about:blank", "Uri={0}", uri);
					w.Visible = true;
					w.Focus();
					uri = _NextNavigateUriAfterBlank;
					_NextNavigateUriAfterBlank = null;
					w.Navigate(uri);
				}
				else
				{
					ProductAssembly.Default.OnWebBrowserDocumentCompleted(w, e);
				}
			}
			catch (Exception ex)
			{
				this.OnError(ex);
			}
		}

		void NavigateToOfflineKeyPage()
		{
			var offlinePage = _OfflineKeyControl;
			if (null == offlinePage)
			{
				offlinePage = new OfflineKeyControl();
				_OfflineKeyControl = offlinePage;
				this.AddPage(offlinePage);
			}
			// The page is reused; OnOK checks its visibility to route OK to ValidateRegistration.
			offlinePage.Visible = true;
		}
	}
}
