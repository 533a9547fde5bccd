/*
 * Base dialog with OK and Cancel buttons. OK calls the virtual OnOK, which derived forms override
 * and which by default closes with DialogResult.OK. Cancel always closes with DialogResult.Cancel.
 * OnError shows exceptions through ApplicationHelper.
 */
using System;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Windows.Forms;

namespace Solveto.Windows.Forms
{
	[SuppressMessage("Microsoft.Maintainability", "CA1503:AvoidExcessiveComplexity")]
	public partial class DialogBase : Form
	{
		public DialogBase()
		{
			this.InitializeComponent();
		}

		/// <summary>
		/// Forwards to the OK button, so derived dialogs can block OK while busy.
		/// </summary>
		[DefaultValue(true)]
		public bool EnableOKButton
		{
			get
			{
				return _OKButton.Enabled;
			}
			set
			{
				_OKButton.Enabled = value;
			}
		}
		
		void FireOK(object sender, EventArgs e)
		{
			this.OnOK(e);
		}
		
		protected virtual void OnOK(EventArgs e)
		{
			this.DialogResult = DialogResult.OK;
			this.Close();
		}

		void FireCancel(object sender, EventArgs e)
		{
			this.DialogResult = DialogResult.Cancel;
			this.Close();
		}

		protected void OnError(Exception err)
		{
			// A null exception is only logged, not shown.
			if (null == err)
			{
				Logging.Fail("Exception is null");
			}
			else
			{
				ApplicationHelper.ShowError(this, err);
			}
		}
		
		protected override void Dispose(bool disposing)
		{
			if (disposing && (null != components))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}
	}
}
