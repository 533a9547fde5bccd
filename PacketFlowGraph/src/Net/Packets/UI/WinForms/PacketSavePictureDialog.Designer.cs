using System.ComponentModel;
using System.Windows.Forms;

namespace Solveto.Net.Packets.UI.WinForms
{
	partial class PacketSavePictureDialog
	{
		void InitializeComponent()
		{
			var resources = new ComponentResourceManager(typeof(PacketSavePictureDialog));
			_TableLayoutPanel = new TableLayoutPanel();
			_WidthLabel = new Label();
			_WidthUpDown = new NumericUpDown();
			_HeightLabel = new Label();
			_HeightUpDown = new NumericUpDown();
			_TableLayoutPanel.SuspendLayout();
			((ISupportInitialize)(_WidthUpDown)).BeginInit();
			((ISupportInitialize)(_HeightUpDown)).BeginInit();
			SuspendLayout();
			// 
			// _TableLayoutPanel
			// 
			resources.ApplyResources(_TableLayoutPanel, "_TableLayoutPanel");
			_TableLayoutPanel.Controls.Add(_WidthLabel, 0, 0);
			_TableLayoutPanel.Controls.Add(_WidthUpDown, 1, 0);
			_TableLayoutPanel.Controls.Add(_HeightLabel, 0, 1);
			_TableLayoutPanel.Controls.Add(_HeightUpDown, 1, 1);
			_TableLayoutPanel.Name = "_TableLayoutPanel";
			// 
			// _WidthLabel
			// 
			resources.ApplyResources(_WidthLabel, "_WidthLabel");
			_WidthLabel.Name = "_WidthLabel";
			// 
			// _WidthUpDown
			// 
			resources.ApplyResources(_WidthUpDown, "_WidthUpDown");
			_WidthUpDown.Maximum = 32767;
			_WidthUpDown.Minimum = 1;
			_WidthUpDown.Value = 800;
			_WidthUpDown.Name = "_WidthUpDown";
			// 
			// _HeightLabel
			// 
			resources.ApplyResources(_HeightLabel, "_HeightLabel");
			_HeightLabel.Name = "_HeightLabel";
			// 
			// _HeightUpDown
			// 
			resources.ApplyResources(_HeightUpDown, "_HeightUpDown");
			_HeightUpDown.Maximum = 32767;
			_HeightUpDown.Name = "_HeightUpDown";
			// 
			// PacketSavePictureDialog
			// 
			resources.ApplyResources(this, "$this");
			Controls.Add(_TableLayoutPanel);
			FormBorderStyle = FormBorderStyle.FixedDialog;
			MaximizeBox = false;
			MinimizeBox = false;
			Name = "PacketSavePictureDialog";
			ShowInTaskbar = false;
			_TableLayoutPanel.ResumeLayout(false);
			_TableLayoutPanel.PerformLayout();
			((ISupportInitialize)(_WidthUpDown)).EndInit();
			((ISupportInitialize)(_HeightUpDown)).EndInit();
			ResumeLayout(false);
		}

		#region For VS Designer

		TableLayoutPanel _TableLayoutPanel;
		Label _WidthLabel;
		NumericUpDown _WidthUpDown;
		Label _HeightLabel;
		NumericUpDown _HeightUpDown;

		#endregion
	}
}
