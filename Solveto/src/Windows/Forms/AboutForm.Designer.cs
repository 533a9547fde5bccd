using System.ComponentModel;
using System.Windows.Forms;

namespace Solveto.Windows.Forms
{
	partial class AboutForm
	{
		IContainer components;

		void InitializeComponent()
		{
			var resources = new ComponentResourceManager(typeof(AboutForm));
			_ProductNameLabel = new Label();
			_NopButton = new RadioButton();
			_RegisterButton = new RadioButton();
			_OfflineButton = new RadioButton();
			_UnregisterButton = new RadioButton();
			_RegisterStateLabel = new Label();
			_BuyLink = new LinkLabel();
			_RegisterInstructionLabel = new Label();
			_CopyrightLabel = new Label();
			_FlowLayoutPanel = new FlowLayoutPanel();
			_TableLayoutPanel = new TableLayoutPanel();
			_FlowLayoutPanel.SuspendLayout();
			_TableLayoutPanel.SuspendLayout();
			SuspendLayout();
			// 
			// _ProductNameLabel
			// 
			resources.ApplyResources(_ProductNameLabel, "_ProductNameLabel");
			_ProductNameLabel.Name = "_ProductNameLabel";
			// 
			// _NopButton
			// 
			resources.ApplyResources(_NopButton, "_NopButton");
			_NopButton.Checked = true;
			_NopButton.Name = "_NopButton";
			_NopButton.TabStop = true;
			_NopButton.UseVisualStyleBackColor = true;
			// 
			// _RegisterButton
			// 
			resources.ApplyResources(_RegisterButton, "_RegisterButton");
			_RegisterButton.Name = "_RegisterButton";
			_RegisterButton.UseVisualStyleBackColor = true;
			// 
			// _OfflineButton
			// 
			resources.ApplyResources(_OfflineButton, "_OfflineButton");
			_OfflineButton.Name = "_OfflineButton";
			_OfflineButton.UseVisualStyleBackColor = true;
			// 
			// _UnregisterButton
			// 
			resources.ApplyResources(_UnregisterButton, "_UnregisterButton");
			_UnregisterButton.Name = "_UnregisterButton";
			_UnregisterButton.UseVisualStyleBackColor = true;
			// 
			// _RegisterStateLabel
			// 
			resources.ApplyResources(_RegisterStateLabel, "_RegisterStateLabel");
			_RegisterStateLabel.Name = "_RegisterStateLabel";
			// 
			// _BuyLink
			// 
			resources.ApplyResources(_BuyLink, "_BuyLink");
			_BuyLink.Name = "_BuyLink";
			_BuyLink.TabStop = true;
			_BuyLink.LinkClicked += OnBuyLinkClicked;
			// 
			// _RegisterInstructionLabel
			// 
			resources.ApplyResources(_RegisterInstructionLabel, "_RegisterInstructionLabel");
			_RegisterInstructionLabel.Name = "_RegisterInstructionLabel";
			// 
			// _CopyrightLabel
			// 
			resources.ApplyResources(_CopyrightLabel, "_CopyrightLabel");
			_CopyrightLabel.Name = "_CopyrightLabel";
			// 
			// _FlowLayoutPanel
			// 
			resources.ApplyResources(_FlowLayoutPanel, "_FlowLayoutPanel");
			_FlowLayoutPanel.Controls.Add(_ProductNameLabel);
			_FlowLayoutPanel.Controls.Add(_RegisterStateLabel);
			_FlowLayoutPanel.Controls.Add(_BuyLink);
			_FlowLayoutPanel.Controls.Add(_RegisterInstructionLabel);
			_FlowLayoutPanel.Controls.Add(_NopButton);
			_FlowLayoutPanel.Controls.Add(_RegisterButton);
			_FlowLayoutPanel.Controls.Add(_OfflineButton);
			_FlowLayoutPanel.Controls.Add(_UnregisterButton);
			_FlowLayoutPanel.Name = "_FlowLayoutPanel";
			// 
			// _TableLayoutPanel
			// 
			resources.ApplyResources(_TableLayoutPanel, "_TableLayoutPanel");
			_TableLayoutPanel.Controls.Add(_FlowLayoutPanel, 0, 0);
			_TableLayoutPanel.Controls.Add(_CopyrightLabel, 0, 1);
			_TableLayoutPanel.Name = "_TableLayoutPanel";
			// 
			// AboutForm
			// 
			AutoScaleMode = AutoScaleMode.None;
			resources.ApplyResources(this, "$this");
			Controls.Add(_TableLayoutPanel);
			FormBorderStyle = FormBorderStyle.FixedDialog;
			MaximizeBox = false;
			MinimizeBox = false;
			Name = "AboutForm";
			ShowIcon = false;
			ShowInTaskbar = false;
			Controls.SetChildIndex(_TableLayoutPanel, 0);
			_FlowLayoutPanel.ResumeLayout(false);
			_FlowLayoutPanel.PerformLayout();
			_TableLayoutPanel.ResumeLayout(false);
			_TableLayoutPanel.PerformLayout();
			ResumeLayout(false);
		}

		#region For VS Designer

		Label _ProductNameLabel;
		RadioButton _NopButton;
		RadioButton _RegisterButton;
		RadioButton _OfflineButton;
		RadioButton _UnregisterButton;
		Label _RegisterStateLabel;
		LinkLabel _BuyLink;
		Label _RegisterInstructionLabel;
		Label _CopyrightLabel;
		FlowLayoutPanel _FlowLayoutPanel;
		TableLayoutPanel _TableLayoutPanel;

		#endregion
	}
}
