/*
 * Shows a modal error message and, only when the user confirms with OK, sends the error report and
 * tells the user whether sending worked. The label's designer text is read once in the constructor
 * as a format string and later filled with the exception message as {0}.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using Solveto.Diagnostics;
using Solveto.Threading;

namespace Solveto.Windows.Forms
{
	public partial class ErrorDialog:Form
	{
		private readonly string _MessageTextFormat;
		private ErrorInfo _Error;
		public ErrorDialog()
		{
			InitializeComponent();

			_IconPictureBox.Image = SystemIcons.Error.ToBitmap();

			_MessageTextFormat = _MessageLabel.Text;

			// The break button shows only if a debugger is attached when the dialog is built.
			_BreakButton.Visible = System.Diagnostics.Debugger.IsAttached;
		}

		private void InitializeMessage(ErrorInfo err)
		{
			_Error = err;
			_MessageLabel.Text = string.Format(_MessageTextFormat, err.Exception.Message);
		}

		//イベント ハンドラ

		private void OnBreak(object sender, EventArgs e)
		{
			System.Diagnostics.Debugger.Break();
		}

		private void OnOK(object sender, EventArgs e)
		{
		}

		//インターフェース

		public static void ShowAndSend(IWin32Window owner, Exception err)
		{
			ShowAndSend(owner, new ErrorInfo(err));
		}

		public static void ShowAndSend(IWin32Window owner, ErrorInfo err)
		{
			using(ErrorDialog ed = new ErrorDialog())
			{
				ed.InitializeMessage(err);
				DialogResult res = ed.ShowDialog(owner);
				// Cancel or any other non-OK result skips sending.
				if(res != DialogResult.OK)
					return;

				try
				{
					err.Send();
					MessageBox.Show(owner, Solveto.Properties.Resources.ErrorDialogSendSucceeded, ed.Text);
				}
				catch(Exception ex)
				{
					MessageBox.Show(owner,
						Solveto.Properties.Resources.ErrorDialogSendFailed + Environment.NewLine + ex.Message,
						ed.Text,
						MessageBoxButtons.OK,
						MessageBoxIcon.Error);
				}
			}
		}
	}
}
