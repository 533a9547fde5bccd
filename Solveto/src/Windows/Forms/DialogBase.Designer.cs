using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace Solveto.Windows.Forms
{
	partial class DialogBase
	{
		IContainer components;

		void InitializeComponent()
		{
			var resources = new ComponentResourceManager(typeof(DialogBase));
			_DialogBaseTableLayoutPanel = new TableLayoutPanel();
			_OKButton = new Button();
			_CancelButton = new Button();
			_DialogBaseTableLayoutPanel.SuspendLayout();
			SuspendLayout();
			// 
			// _DialogBaseTableLayoutPanel
			// 
			resources.ApplyResources(_DialogBaseTableLayoutPanel, "_DialogBaseTableLayoutPanel");
			_DialogBaseTableLayoutPanel.Controls.Add(_OKButton, 1, 0);
			_DialogBaseTableLayoutPanel.Controls.Add(_CancelButton, 2, 0);
			_DialogBaseTableLayoutPanel.Name = "_DialogBaseTableLayoutPanel";
			// 
			// _OKButton
			// 
			resources.ApplyResources(_OKButton, "_OKButton");
			_OKButton.MinimumSize = new Size(75, 23);
			_OKButton.Name = "_OKButton";
			_OKButton.UseVisualStyleBackColor = true;
			_OKButton.Click += FireOK;
			// 
			// _CancelButton
			// 
			resources.ApplyResources(_CancelButton, "_CancelButton");
			_CancelButton.DialogResult = DialogResult.Cancel;
			_CancelButton.MinimumSize = new Size(75, 23);
			_CancelButton.Name = "_CancelButton";
			_CancelButton.UseVisualStyleBackColor = true;
			_CancelButton.Click += FireCancel;
			// 
			// DialogBase
			// 
			resources.ApplyResources(this, "$this");
			AutoScaleMode = AutoScaleMode.Font;
			Controls.Add(_DialogBaseTableLayoutPanel);
			Name = "DialogBase";
			_DialogBaseTableLayoutPanel.ResumeLayout(false);
			_DialogBaseTableLayoutPanel.PerformLayout();
			ResumeLayout(false);
		}

		#region For VS Designer

		TableLayoutPanel _DialogBaseTableLayoutPanel;
		Button _CancelButton;
		Button _OKButton;

		#endregion
	}
}
