/*
 * Main window that shows one packet document in a grid beside a property panel, and handles new,
 * open, save, import, drag and drop, printing, preview and image export. Grid selection changes
 * and document packet or visibility changes only set bits in _ChangeFlags. The first bit set
 * subscribes OnIdle to Application.Idle, which refreshes the property panel and status text and
 * unsubscribes when the last bit clears. A file named on the command line is also opened from
 * OnIdle, after the form has loaded. Print, preview and image export share one
 * PacketPrintDocument: GetPrintDocument binds it to the current document, and each caller unbinds
 * it afterwards.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Windows.Forms;
using System.Drawing;
using System.Drawing.Imaging;
using System.Drawing.Printing;
using Solveto.Win32;
using Solveto.Windows.Forms;
using Solveto.Net.Packets;
using Solveto.Collection;
using Solveto.Drawing.Imaging;
using Solveto.Properties;

namespace Solveto.Net.Packets.UI.WinForms
{
	/// <summary>
	/// Main window for this application.
	/// </summary>
	/// <seealso cref="Solveto.Net.Packets.UI.PacketDocument" />
	public class PacketForm : Form
	{
		/// <summary>
		/// Bits of _ChangeFlags, each naming one refresh OnIdle still owes.
		/// </summary>
		private const int ChangeFlagsSelection = 0x01;
		private const int ChangeFlagsRowCount = 0x02;
		private System.ComponentModel.IContainer components;
		private ToolStripContainer toolStripContainer1;
		private ToolStrip toolStrip1;
		private PacketDataGridView _PacketDataGridView;
		private SplitContainer _SplitContainer;
		private PacketPropertyControl _PropertyControl;
		private MenuStrip menuStrip1;
		private ToolStripMenuItem _FileMenuItem;
		private ToolStripMenuItem 新規作成NToolStripMenuItem;
		private ToolStripMenuItem 開くOToolStripMenuItem;
		private ToolStripSeparator toolStripSeparator2;
		private ToolStripMenuItem 上書き保存SToolStripMenuItem;
		private ToolStripMenuItem 名前を付けて保存AToolStripMenuItem;
		private ToolStripSeparator toolStripSeparator3;
		private ToolStripMenuItem 印刷PToolStripMenuItem;
		private ToolStripMenuItem 印刷プレビューVToolStripMenuItem;
		private ToolStripSeparator toolStripSeparator4;
		private ToolStripMenuItem 終了XToolStripMenuItem;
		private ToolStripMenuItem _EditMenuItem;
		private ToolStripSeparator toolStripSeparator6;
		private ToolStripMenuItem すべて選択AToolStripMenuItem;

		// ToolStrip
		private ToolStripButton 新規作成NToolStripButton;
		private ToolStripButton 開くOToolStripButton;
		private ToolStripButton 上書き保存SToolStripButton;
		private ToolStripButton 印刷PToolStripButton;
		private ToolStripButton toolStripButton1;
		private ToolStripMenuItem _DeleteMenuItem;
		private StatusStrip statusStrip1;
		private ToolStripStatusLabel _StatusLabel;
		private ToolStripMenuItem _DeleteAllHiddenMenuItem;
		private ToolStripMenuItem toolStripMenuItem3;
		private PacketPrintDocument _PrintDocument;
		private SaveFileDialog _PrintPictureFileDialog;
		private SaveFileDialog _SaveFileDialog;
		private OpenFileDialog _OpenFileDialog;
		private Solveto.Windows.Forms.DragDropHandler _DragDropHandler;
		private ToolStripMenuItem _SelectAllBySegmentNameMenuItem;
		private ToolStripMenuItem _SelectAllBySegmentNameValueMenuItem;
		private ToolStripMenuItem _ImportMenuItem;
		private ToolStripSeparator toolStripSeparator1;
		private ToolStripMenuItem viewToolStripMenuItem;
		private ToolStripMenuItem _ViewTimeRelativeMenuItem;
		private ToolStripMenuItem _ViewEndPointsGroupByPortMenuItem;
		private ToolStripSeparator toolStripSeparator5;
		private ToolStripButton toolStripButton2;
		private ToolStripButton _DeleteButton;
		private OpenFileDialog _ImportFileDialog;
		/// <summary>
		/// File taken from the command line; OnIdle opens it on the first idle pass and then clears
		/// this field.
		/// </summary>
		private FileInfo _DelayedOpenFile;
		/// <summary>
		/// Pending-refresh bits. SetChangeFlags subscribes OnIdle when the value leaves 0 and
		/// unsubscribes it when the value returns to 0.
		/// </summary>
		private int _ChangeFlags;

		private PacketDocument _PacketDocument;
		/// <summary>
		/// Format texts read from the designer-set control texts; later code overwrites those texts
		/// with formatted results, so these copies keep the placeholders.
		/// </summary>
		private readonly string _StatusCountFormat;
		/// <summary>
		/// Null until a file is opened or saved; OnFileSave then falls back to Save As.
		/// </summary>
		private FileInfo _FileName;
		private readonly string _SelectAllWithSegmentNameFormat;
		private readonly string _SelectAllWithSegmentNameValueFormat;

		#region Windows Forms Designer generated code
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(PacketForm));
			this.toolStripContainer1 = new System.Windows.Forms.ToolStripContainer();
			this.statusStrip1 = new System.Windows.Forms.StatusStrip();
			this._StatusLabel = new System.Windows.Forms.ToolStripStatusLabel();
			this._PacketDataGridView = new Solveto.Net.Packets.UI.WinForms.PacketDataGridView();
			this.menuStrip1 = new System.Windows.Forms.MenuStrip();
			this._FileMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.新規作成NToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.開くOToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.toolStripSeparator2 = new System.Windows.Forms.ToolStripSeparator();
			this.上書き保存SToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.名前を付けて保存AToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.toolStripSeparator3 = new System.Windows.Forms.ToolStripSeparator();
			this.印刷PToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.印刷プレビューVToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.toolStripMenuItem3 = new System.Windows.Forms.ToolStripMenuItem();
			this.toolStripSeparator4 = new System.Windows.Forms.ToolStripSeparator();
			this.終了XToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this._EditMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this._ImportMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
			this._DeleteMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this._DeleteAllHiddenMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.toolStripSeparator6 = new System.Windows.Forms.ToolStripSeparator();
			this.すべて選択AToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this._SelectAllBySegmentNameMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this._SelectAllBySegmentNameValueMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.viewToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this._ViewTimeRelativeMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this._ViewEndPointsGroupByPortMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.toolStrip1 = new System.Windows.Forms.ToolStrip();
			this.新規作成NToolStripButton = new System.Windows.Forms.ToolStripButton();
			this.開くOToolStripButton = new System.Windows.Forms.ToolStripButton();
			this.上書き保存SToolStripButton = new System.Windows.Forms.ToolStripButton();
			this.印刷PToolStripButton = new System.Windows.Forms.ToolStripButton();
			this.toolStripButton1 = new System.Windows.Forms.ToolStripButton();
			this.toolStripSeparator5 = new System.Windows.Forms.ToolStripSeparator();
			this.toolStripButton2 = new System.Windows.Forms.ToolStripButton();
			this._DeleteButton = new System.Windows.Forms.ToolStripButton();
			this._SplitContainer = new System.Windows.Forms.SplitContainer();
			this._PropertyControl = new Solveto.Net.Packets.UI.WinForms.PacketPropertyControl();
			this._PrintDocument = new Solveto.Net.Packets.UI.PacketPrintDocument();
			this._PrintPictureFileDialog = new System.Windows.Forms.SaveFileDialog();
			this._SaveFileDialog = new System.Windows.Forms.SaveFileDialog();
			this._OpenFileDialog = new System.Windows.Forms.OpenFileDialog();
			this._DragDropHandler = new Solveto.Windows.Forms.DragDropHandler(this.components);
			this._ImportFileDialog = new System.Windows.Forms.OpenFileDialog();
			this.toolStripContainer1.BottomToolStripPanel.SuspendLayout();
			this.toolStripContainer1.ContentPanel.SuspendLayout();
			this.toolStripContainer1.TopToolStripPanel.SuspendLayout();
			this.toolStripContainer1.SuspendLayout();
			this.statusStrip1.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this._PacketDataGridView)).BeginInit();
			this.menuStrip1.SuspendLayout();
			this.toolStrip1.SuspendLayout();
			this._SplitContainer.Panel1.SuspendLayout();
			this._SplitContainer.Panel2.SuspendLayout();
			this._SplitContainer.SuspendLayout();
			this.SuspendLayout();
			// 
			// toolStripContainer1
			// 
			// 
			// toolStripContainer1.BottomToolStripPanel
			// 
			this.toolStripContainer1.BottomToolStripPanel.Controls.Add(this.statusStrip1);
			// 
			// toolStripContainer1.ContentPanel
			// 
			this.toolStripContainer1.ContentPanel.Controls.Add(this._PacketDataGridView);
			resources.ApplyResources(this.toolStripContainer1.ContentPanel, "toolStripContainer1.ContentPanel");
			resources.ApplyResources(this.toolStripContainer1, "toolStripContainer1");
			this.toolStripContainer1.Name = "toolStripContainer1";
			// 
			// toolStripContainer1.TopToolStripPanel
			// 
			this.toolStripContainer1.TopToolStripPanel.Controls.Add(this.toolStrip1);
			this.toolStripContainer1.TopToolStripPanel.Controls.Add(this.menuStrip1);
			// 
			// statusStrip1
			// 
			resources.ApplyResources(this.statusStrip1, "statusStrip1");
			this.statusStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this._StatusLabel});
			this.statusStrip1.Name = "statusStrip1";
			this.statusStrip1.SizingGrip = false;
			// 
			// _StatusLabel
			// 
			this._StatusLabel.Name = "_StatusLabel";
			resources.ApplyResources(this._StatusLabel, "_StatusLabel");
			// 
			// _PacketDataGridView
			// 
			this._PacketDataGridView.AllowUserToAddRows = false;
			this._PacketDataGridView.AllowUserToDeleteRows = false;
			this._PacketDataGridView.AllowUserToResizeRows = false;
			this._PacketDataGridView.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
			resources.ApplyResources(this._PacketDataGridView, "_PacketDataGridView");
			this._PacketDataGridView.Name = "_PacketDataGridView";
			this._PacketDataGridView.ReadOnly = true;
			this._PacketDataGridView.RowHeadersVisible = false;
			this._PacketDataGridView.RowTemplate.Height = 21;
			this._PacketDataGridView.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
			this._PacketDataGridView.SelectionChanged += new System.EventHandler(this.OnSelectedPacketChanged);
			// 
			// menuStrip1
			// 
			resources.ApplyResources(this.menuStrip1, "menuStrip1");
			this.menuStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this._FileMenuItem,
            this._EditMenuItem,
            this.viewToolStripMenuItem});
			this.menuStrip1.Name = "menuStrip1";
			// 
			// _FileMenuItem
			// 
			this._FileMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.新規作成NToolStripMenuItem,
            this.開くOToolStripMenuItem,
            this.toolStripSeparator2,
            this.上書き保存SToolStripMenuItem,
            this.名前を付けて保存AToolStripMenuItem,
            this.toolStripSeparator3,
            this.印刷PToolStripMenuItem,
            this.印刷プレビューVToolStripMenuItem,
            this.toolStripMenuItem3,
            this.toolStripSeparator4,
            this.終了XToolStripMenuItem});
			this._FileMenuItem.Name = "_FileMenuItem";
			resources.ApplyResources(this._FileMenuItem, "_FileMenuItem");
			// 
			// 新規作成NToolStripMenuItem
			// 
			resources.ApplyResources(this.新規作成NToolStripMenuItem, "新規作成NToolStripMenuItem");
			this.新規作成NToolStripMenuItem.Name = "新規作成NToolStripMenuItem";
			this.新規作成NToolStripMenuItem.Click += new System.EventHandler(this.OnFileNew);
			// 
			// 開くOToolStripMenuItem
			// 
			resources.ApplyResources(this.開くOToolStripMenuItem, "開くOToolStripMenuItem");
			this.開くOToolStripMenuItem.Name = "開くOToolStripMenuItem";
			this.開くOToolStripMenuItem.Click += new System.EventHandler(this.OnFileOpen);
			// 
			// toolStripSeparator2
			// 
			this.toolStripSeparator2.Name = "toolStripSeparator2";
			resources.ApplyResources(this.toolStripSeparator2, "toolStripSeparator2");
			// 
			// 上書き保存SToolStripMenuItem
			// 
			resources.ApplyResources(this.上書き保存SToolStripMenuItem, "上書き保存SToolStripMenuItem");
			this.上書き保存SToolStripMenuItem.Name = "上書き保存SToolStripMenuItem";
			this.上書き保存SToolStripMenuItem.Click += new System.EventHandler(this.OnFileSave);
			// 
			// 名前を付けて保存AToolStripMenuItem
			// 
			this.名前を付けて保存AToolStripMenuItem.Name = "名前を付けて保存AToolStripMenuItem";
			resources.ApplyResources(this.名前を付けて保存AToolStripMenuItem, "名前を付けて保存AToolStripMenuItem");
			this.名前を付けて保存AToolStripMenuItem.Click += new System.EventHandler(this.OnFileSaveAs);
			// 
			// toolStripSeparator3
			// 
			this.toolStripSeparator3.Name = "toolStripSeparator3";
			resources.ApplyResources(this.toolStripSeparator3, "toolStripSeparator3");
			// 
			// 印刷PToolStripMenuItem
			// 
			resources.ApplyResources(this.印刷PToolStripMenuItem, "印刷PToolStripMenuItem");
			this.印刷PToolStripMenuItem.Name = "印刷PToolStripMenuItem";
			this.印刷PToolStripMenuItem.Click += new System.EventHandler(this.OnPrint);
			// 
			// 印刷プレビューVToolStripMenuItem
			// 
			resources.ApplyResources(this.印刷プレビューVToolStripMenuItem, "印刷プレビューVToolStripMenuItem");
			this.印刷プレビューVToolStripMenuItem.Name = "印刷プレビューVToolStripMenuItem";
			this.印刷プレビューVToolStripMenuItem.Click += new System.EventHandler(this.OnPrintPreview);
			// 
			// toolStripMenuItem3
			// 
			this.toolStripMenuItem3.Name = "toolStripMenuItem3";
			resources.ApplyResources(this.toolStripMenuItem3, "toolStripMenuItem3");
			this.toolStripMenuItem3.Click += new System.EventHandler(this.OnSavePicture);
			// 
			// toolStripSeparator4
			// 
			this.toolStripSeparator4.Name = "toolStripSeparator4";
			resources.ApplyResources(this.toolStripSeparator4, "toolStripSeparator4");
			// 
			// 終了XToolStripMenuItem
			// 
			this.終了XToolStripMenuItem.Name = "終了XToolStripMenuItem";
			resources.ApplyResources(this.終了XToolStripMenuItem, "終了XToolStripMenuItem");
			this.終了XToolStripMenuItem.Click += new System.EventHandler(this.OnExit);
			// 
			// _EditMenuItem
			// 
			this._EditMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this._ImportMenuItem,
            this.toolStripSeparator1,
            this._DeleteMenuItem,
            this._DeleteAllHiddenMenuItem,
            this.toolStripSeparator6,
            this.すべて選択AToolStripMenuItem,
            this._SelectAllBySegmentNameMenuItem,
            this._SelectAllBySegmentNameValueMenuItem});
			this._EditMenuItem.Name = "_EditMenuItem";
			resources.ApplyResources(this._EditMenuItem, "_EditMenuItem");
			this._EditMenuItem.DropDownOpening += new System.EventHandler(this.OnEditMenuOpening);
			// 
			// _ImportMenuItem
			// 
			resources.ApplyResources(this._ImportMenuItem, "_ImportMenuItem");
			this._ImportMenuItem.Name = "_ImportMenuItem";
			this._ImportMenuItem.Click += new System.EventHandler(this.OnImportFile);
			// 
			// toolStripSeparator1
			// 
			this.toolStripSeparator1.Name = "toolStripSeparator1";
			resources.ApplyResources(this.toolStripSeparator1, "toolStripSeparator1");
			// 
			// _DeleteMenuItem
			// 
			resources.ApplyResources(this._DeleteMenuItem, "_DeleteMenuItem");
			this._DeleteMenuItem.Name = "_DeleteMenuItem";
			this._DeleteMenuItem.Click += new System.EventHandler(this.OnDelete);
			// 
			// _DeleteAllHiddenMenuItem
			// 
			this._DeleteAllHiddenMenuItem.Name = "_DeleteAllHiddenMenuItem";
			resources.ApplyResources(this._DeleteAllHiddenMenuItem, "_DeleteAllHiddenMenuItem");
			this._DeleteAllHiddenMenuItem.Click += new System.EventHandler(this.OnDeleteAllInvisible);
			// 
			// toolStripSeparator6
			// 
			this.toolStripSeparator6.Name = "toolStripSeparator6";
			resources.ApplyResources(this.toolStripSeparator6, "toolStripSeparator6");
			// 
			// すべて選択AToolStripMenuItem
			// 
			this.すべて選択AToolStripMenuItem.Name = "すべて選択AToolStripMenuItem";
			resources.ApplyResources(this.すべて選択AToolStripMenuItem, "すべて選択AToolStripMenuItem");
			this.すべて選択AToolStripMenuItem.Click += new System.EventHandler(this.OnSelectAll);
			// 
			// _SelectAllBySegmentNameMenuItem
			// 
			this._SelectAllBySegmentNameMenuItem.Name = "_SelectAllBySegmentNameMenuItem";
			resources.ApplyResources(this._SelectAllBySegmentNameMenuItem, "_SelectAllBySegmentNameMenuItem");
			this._SelectAllBySegmentNameMenuItem.Click += new System.EventHandler(this.OnSelectAllWithSegmentName);
			// 
			// _SelectAllBySegmentNameValueMenuItem
			// 
			this._SelectAllBySegmentNameValueMenuItem.Name = "_SelectAllBySegmentNameValueMenuItem";
			resources.ApplyResources(this._SelectAllBySegmentNameValueMenuItem, "_SelectAllBySegmentNameValueMenuItem");
			this._SelectAllBySegmentNameValueMenuItem.Click += new System.EventHandler(this.OnSelectAllWithSegmentNameValue);
			// 
			// viewToolStripMenuItem
			// 
			this.viewToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this._ViewTimeRelativeMenuItem,
            this._ViewEndPointsGroupByPortMenuItem});
			this.viewToolStripMenuItem.Name = "viewToolStripMenuItem";
			resources.ApplyResources(this.viewToolStripMenuItem, "viewToolStripMenuItem");
			this.viewToolStripMenuItem.DropDownOpening += new System.EventHandler(this.OnViewMenuOpening);
			// 
			// _ViewTimeRelativeMenuItem
			// 
			this._ViewTimeRelativeMenuItem.CheckOnClick = true;
			this._ViewTimeRelativeMenuItem.Name = "_ViewTimeRelativeMenuItem";
			resources.ApplyResources(this._ViewTimeRelativeMenuItem, "_ViewTimeRelativeMenuItem");
			this._ViewTimeRelativeMenuItem.Click += new System.EventHandler(this.OnViewTimeRelative);
			// 
			// _ViewEndPointsGroupByPortMenuItem
			// 
			this._ViewEndPointsGroupByPortMenuItem.CheckOnClick = true;
			this._ViewEndPointsGroupByPortMenuItem.Name = "_ViewEndPointsGroupByPortMenuItem";
			resources.ApplyResources(this._ViewEndPointsGroupByPortMenuItem, "_ViewEndPointsGroupByPortMenuItem");
			this._ViewEndPointsGroupByPortMenuItem.Click += new System.EventHandler(this.OnViewEndPointsGroupByPort);
			// 
			// toolStrip1
			// 
			resources.ApplyResources(this.toolStrip1, "toolStrip1");
			this.toolStrip1.GripStyle = System.Windows.Forms.ToolStripGripStyle.Hidden;
			this.toolStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.新規作成NToolStripButton,
            this.開くOToolStripButton,
            this.上書き保存SToolStripButton,
            this.印刷PToolStripButton,
            this.toolStripButton1,
            this.toolStripSeparator5,
            this.toolStripButton2,
            this._DeleteButton});
			this.toolStrip1.Name = "toolStrip1";
			// 
			// 新規作成NToolStripButton
			// 
			this.新規作成NToolStripButton.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
			resources.ApplyResources(this.新規作成NToolStripButton, "新規作成NToolStripButton");
			this.新規作成NToolStripButton.Name = "新規作成NToolStripButton";
			this.新規作成NToolStripButton.Click += new System.EventHandler(this.OnFileNew);
			// 
			// 開くOToolStripButton
			// 
			this.開くOToolStripButton.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
			resources.ApplyResources(this.開くOToolStripButton, "開くOToolStripButton");
			this.開くOToolStripButton.Name = "開くOToolStripButton";
			this.開くOToolStripButton.Click += new System.EventHandler(this.OnFileOpen);
			// 
			// 上書き保存SToolStripButton
			// 
			this.上書き保存SToolStripButton.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
			resources.ApplyResources(this.上書き保存SToolStripButton, "上書き保存SToolStripButton");
			this.上書き保存SToolStripButton.Name = "上書き保存SToolStripButton";
			this.上書き保存SToolStripButton.Click += new System.EventHandler(this.OnFileSave);
			// 
			// 印刷PToolStripButton
			// 
			this.印刷PToolStripButton.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
			resources.ApplyResources(this.印刷PToolStripButton, "印刷PToolStripButton");
			this.印刷PToolStripButton.Name = "印刷PToolStripButton";
			this.印刷PToolStripButton.Click += new System.EventHandler(this.OnPrint);
			// 
			// toolStripButton1
			// 
			this.toolStripButton1.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
			resources.ApplyResources(this.toolStripButton1, "toolStripButton1");
			this.toolStripButton1.Name = "toolStripButton1";
			this.toolStripButton1.Click += new System.EventHandler(this.OnPrintPreview);
			// 
			// toolStripSeparator5
			// 
			this.toolStripSeparator5.Name = "toolStripSeparator5";
			resources.ApplyResources(this.toolStripSeparator5, "toolStripSeparator5");
			// 
			// toolStripButton2
			// 
			this.toolStripButton2.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
			resources.ApplyResources(this.toolStripButton2, "toolStripButton2");
			this.toolStripButton2.Name = "toolStripButton2";
			this.toolStripButton2.Click += new System.EventHandler(this.OnImportFile);
			// 
			// _DeleteButton
			// 
			this._DeleteButton.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
			resources.ApplyResources(this._DeleteButton, "_DeleteButton");
			this._DeleteButton.Name = "_DeleteButton";
			this._DeleteButton.Click += new System.EventHandler(this.OnDelete);
			// 
			// _SplitContainer
			// 
			resources.ApplyResources(this._SplitContainer, "_SplitContainer");
			this._SplitContainer.FixedPanel = System.Windows.Forms.FixedPanel.Panel2;
			this._SplitContainer.Name = "_SplitContainer";
			// 
			// _SplitContainer.Panel1
			// 
			this._SplitContainer.Panel1.Controls.Add(this.toolStripContainer1);
			// 
			// _SplitContainer.Panel2
			// 
			this._SplitContainer.Panel2.Controls.Add(this._PropertyControl);
			// 
			// _PropertyControl
			// 
			resources.ApplyResources(this._PropertyControl, "_PropertyControl");
			this._PropertyControl.Name = "_PropertyControl";
			// 
			// _PrintDocument
			// 
			this._PrintDocument.PacketDocument = null;
			this._PrintDocument.WaterMarkText = null;
			// 
			// _SaveFileDialog
			// 
			resources.ApplyResources(this._SaveFileDialog, "_SaveFileDialog");
			// 
			// _OpenFileDialog
			// 
			resources.ApplyResources(this._OpenFileDialog, "_OpenFileDialog");
			// 
			// _DragDropHandler
			// 
			this._DragDropHandler.TargetControl = this;
			this._DragDropHandler.DragDropFiles += new System.EventHandler<Solveto.Windows.Forms.DragDropEventArgs<System.IO.FileInfo[]>>(this.OnDragDropFiles);
			// 
			// _ImportFileDialog
			// 
			this._ImportFileDialog.Multiselect = true;
			this.AllowDrop = true;
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Controls.Add(this._SplitContainer);
			this.MainMenuStrip = this.menuStrip1;
			this.Name = "PacketForm";
			this.toolStripContainer1.BottomToolStripPanel.ResumeLayout(false);
			this.toolStripContainer1.BottomToolStripPanel.PerformLayout();
			this.toolStripContainer1.ContentPanel.ResumeLayout(false);
			this.toolStripContainer1.TopToolStripPanel.ResumeLayout(false);
			this.toolStripContainer1.TopToolStripPanel.PerformLayout();
			this.toolStripContainer1.ResumeLayout(false);
			this.toolStripContainer1.PerformLayout();
			this.statusStrip1.ResumeLayout(false);
			this.statusStrip1.PerformLayout();
			((System.ComponentModel.ISupportInitialize)(this._PacketDataGridView)).EndInit();
			this.menuStrip1.ResumeLayout(false);
			this.menuStrip1.PerformLayout();
			this.toolStrip1.ResumeLayout(false);
			this.toolStrip1.PerformLayout();
			this._SplitContainer.Panel1.ResumeLayout(false);
			this._SplitContainer.Panel2.ResumeLayout(false);
			this._SplitContainer.ResumeLayout(false);
			this.ResumeLayout(false);

		}
		#endregion

		/// <summary>
		/// Constructor
		/// </summary>
		public PacketForm()
		{
			InitializeComponent();
			// These reads must come after InitializeComponent has applied the resource texts and
			// before any update formats over them.
			_StatusCountFormat = _StatusLabel.Text;
			_SelectAllWithSegmentNameFormat = _SelectAllBySegmentNameMenuItem.Text;
			_SelectAllWithSegmentNameValueFormat = _SelectAllBySegmentNameValueMenuItem.Text;
			// Going through the property hooks the document events and marks the row count
			// changed, so the first idle pass fills in the status text.
			PacketDocument = new PacketDocument();
		}


		protected override void OnLoad(EventArgs e)
		{
			// Designer hosting skips the help menu and command-line handling.
			if (!DesignMode)
			{
				ProductAssembly.Default.AddHelpMenu(menuStrip1);
				string[] args = Environment.GetCommandLineArgs();
				// Starts at 1 because element 0 of GetCommandLineArgs is the program itself. Only
				// the first argument not starting with "-" is used, and opening it is deferred to
				// OnIdle.
				for (int i = 1; i < args.Length; i++)
				{
					string name = args[i];
					if (!name.StartsWith("-"))
					{
						_DelayedOpenFile = new System.IO.FileInfo(name);
						EnableIdleProcessing(true);
						break;
					}
				}
			}
			base.OnLoad(e);
		}

		/// <summary>
		/// Cleans up any resources being used.
		/// </summary>
		/// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				// Application.Idle is static, so the handler is removed here to stop it reaching a
				// disposed form.
				EnableIdleProcessing(false);
				if (components != null)
					components.Dispose();
			}
			base.Dispose(disposing);
		}

		private bool IsSelectionChanged
		{
			get { return (_ChangeFlags & ChangeFlagsSelection) != 0; }
			set { SetChangeFlags(ChangeFlagsSelection, value); }
		}

		private bool IsRowCountChanged
		{
			get { return (_ChangeFlags & ChangeFlagsRowCount) != 0; }
			set { SetChangeFlags(ChangeFlagsRowCount, value); }
		}

		/// <summary>
		/// Example: flags 0, set Selection gives 1 (was 0, so subscribe); set RowCount gives 3 (no
		/// change); clear Selection gives 2; clear RowCount gives 0 (was 2, so unsubscribe).
		/// </summary>
		private void SetChangeFlags(int mask, bool value)
		{
			int before = _ChangeFlags;
			if (value)
			{
				_ChangeFlags |= mask;
				if (_ChangeFlags != 0 && before == 0)
					EnableIdleProcessing(true);
			}
			else
			{
				_ChangeFlags &= ~mask;
				if (_ChangeFlags == 0 && before != 0)
					EnableIdleProcessing(false);
			}
		}

		private void EnableIdleProcessing(bool value)
		{
			// Removing first means repeated enabling never adds OnIdle twice.
			Application.Idle -= OnIdle;
			if (value)
				Application.Idle += OnIdle;
		}

		private void OnIdle(object sender, EventArgs e)
		{
			Logging.Verbose("PacketForm.OnIdle");
			if (IsDisposed)
			{
				EnableIdleProcessing(false);
				return;
			}

			FileInfo fi = _DelayedOpenFile;
			if (fi != null)
			{
				// Cleared before opening so a failing file is not retried on every idle pass; on
				// failure the error is shown and the window closes.
				_DelayedOpenFile = null;
				try
				{
					OpenFile(fi);
				}
				catch (Exception ex)
				{
					OnError(ex);
					Close();
				}
			}

			if (IsSelectionChanged)
			{
				// The flag is cleared before the refresh, so a change raised during the refresh
				// sets it again and is handled on a later pass.
				IsSelectionChanged = false;
				UpdatePropertyControl();
			}

			if (IsRowCountChanged)
			{
				IsRowCountChanged = false;
				UpdateDocumentStatus();
			}
		}


		public PacketDocument PacketDocument
		{
			get { return _PacketDocument; }
			set
			{
				PacketDocument oldDocument = _PacketDocument;
				// Assigning the same document does nothing, so no handlers are added twice.
				if (value == oldDocument)
					return;

				// Old document handlers go first, and the grid is emptied before the swap so it
				// never shows rows from the wrong document.
				AddHandlers(oldDocument, true);
				_PacketDataGridView.RowCount = 0;
				{
					_PacketDocument = value;
				}
				AddHandlers(value, false);
				_PacketDataGridView.PacketDocument = value;
				OnUpdatePacketCollectionState(this, EventArgs.Empty);
			}
		}

		private void AddHandlers(PacketDocument doc, bool remove)
		{
			if (doc == null)
				return;

			// A fresh delegate still removes the earlier subscription, because delegate equality
			// compares target and method.
			EventHandler<CollectionChangeEventArgs<Packet>> handler = new EventHandler<CollectionChangeEventArgs<Packet>>(OnUpdatePacketCollectionState);
			if (remove)
			{
				doc.Packets.Changed -= handler;
				doc.SegmentVisibleChanged -= OnUpdatePacketCollectionState;
			}
			else
			{
				doc.Packets.Changed += handler;
				doc.SegmentVisibleChanged += OnUpdatePacketCollectionState;
			}
		}

		private void OnUpdatePacketCollectionState(object sender, EventArgs e)
		{
			Logging.Verbose("OnUpdatePacketCollectionState");
			IsRowCountChanged = true;
		}

		/// <summary>
		/// Set states of the document, such as document modified flag, document title of this form.
		/// </summary>
		private void UpdateDocumentStatus()
		{
			Logging.Verbose("UpdateDocumentStatus");
			PacketDocument doc = PacketDocument;
			if (doc == null)
			{
				_StatusLabel.Text = "";
				return;
			}
			// Argument 0 is the total packet count and argument 1 the visible count.
			_StatusLabel.Text = string.Format(_StatusCountFormat, doc.Packets.Count, doc.Packets.CountVisible);
		}


		private void OnError(Exception err)
		{
			ApplicationHelper.ShowError(this, err);
		}

		/// <summary>
		/// Returns true when registered or while the trial has not expired. After expiry it shows
		/// AboutForm and returns the registration state found after the dialog closes; with no
		/// ProductAssembly it returns false.
		/// </summary>
		private bool CheckProductRegistration()
		{
			ProductAssembly pa = ProductAssembly.Default;
			if (pa == null)
			{
				Logging.Fail("ProductAssembly");
				return false;
			}

			if (!pa.IsRegistered)
			{
				if (pa.IsTrialExpired)
				{
					using (AboutForm form = new AboutForm())
					{
						form.ShowDialog(this);
					}
					return pa.IsRegistered;
				}
			}
			return true;
		}

		private void OnSelectedPacketChanged(object sender, EventArgs e)
		{
			IsSelectionChanged = true;
		}

		private void UpdatePropertyControl()
		{
			PacketDataGridView dg = _PacketDataGridView;
			PacketDocument doc = PacketDocument;
			Logging.Assert(doc != null, "PacketDocument");
			_PropertyControl.SetPackets(doc, dg.SelectedPackets);
		}



		private void OnFileNew(object sender, EventArgs e)
		{
			PacketDocument = new PacketDocument();
			_FileName = null;
		}

		private void OnFileOpen(object sender, EventArgs e)
		{
			try
			{
				if (!CheckProductRegistration())
					return;

				OpenFileDialog dlg = _OpenFileDialog;
				if (dlg.ShowDialog(this) != DialogResult.OK)
					return;
				OpenFile(new FileInfo(dlg.FileName));
			}
			catch (Exception ex)
			{
				OnError(ex);
			}
		}

		/// <summary>
		/// The document is read in full before anything is replaced, so a failed read leaves the
		/// current document and _FileName unchanged.
		/// </summary>
		private void OpenFile(System.IO.FileInfo fileName)
		{
			PacketDocument doc = PacketDocument.ReadFrom(fileName);
			Logging.Assert(doc != null, "doc");

			PacketDocument = doc;
			_FileName = fileName;
		}

		private void OnImportFile(object sender, EventArgs e)
		{
			try
			{
				if (!CheckProductRegistration())
					return;

				// Pattern list starts with the XML and PDML patterns, followed by the extensions
				// registered for the "ethereal-file" shell type.
				StringBuilder sb = new StringBuilder(512);
				sb.Append("*.xml;*.pdml");
				ShellFileType.GetFileExtensions(sb, "ethereal-file");

				StringBuilder filter = new StringBuilder(sb.Length * 2 + 256);
				ShellFileType.AppendFileDialogFilter(filter, Resources.CaptureFileTypeDisplayName, sb.ToString());
				ShellFileType.AppendFileDialogFilterAllFiles(filter);

				OpenFileDialog df = _ImportFileDialog;
				df.Filter = filter.ToString();
				if (df.ShowDialog(this) != DialogResult.OK)
					return;

				PacketDocument doc = PacketDocument;
				Logging.Assert(doc != null, "doc");
				// Files are read into the current document in order; an exception stops the
				// remaining files and is reported once.
				foreach (string name in df.FileNames)
				{
					FileInfo fi = new FileInfo(name);
					doc.Packets.Read(fi);
				}
			}
			catch (Exception ex)
			{
				OnError(ex);
			}
		}

		private void OnDragDropFiles(object sender, DragDropEventArgs<FileInfo[]> e)
		{
			// Effect is set before the preview check so the drag shows the copy cursor.
			e.Effect = DragDropEffects.Copy;
			if (e.IsPreview)
				return;
			try
			{
				if (!CheckProductRegistration())
					return;

				// A single saved document replaces the current one, as File > Open does; other
				// files are read into the current document, as Edit > Import does.
				FileInfo[] files = e.FormattedData;
				// Extension comparison ignores case, so ".XML" and ".xml" match alike.
				if (files.Length == 1 && string.Equals(files[0].Extension, PacketDocument.DefaultFileExtension, StringComparison.OrdinalIgnoreCase))
				{
					OpenFile(files[0]);
					return;
				}
				foreach (FileInfo fi in files)
					PacketDocument.Packets.Read(fi);
			}
			catch (Exception ex)
			{
				OnError(ex);
			}
		}

		private void OnFileSave(object sender, EventArgs e)
		{
			try
			{
				if (_FileName == null)
				{
					OnFileSaveAs(sender, e);
					return;
				}

				PacketDocument.WriteTo(_FileName);
			}
			catch (Exception ex)
			{
				OnError(ex);
			}
		}

		private void OnFileSaveAs(object sender, EventArgs e)
		{
			try
			{
				SaveFileDialog dlg = _SaveFileDialog;
				if (dlg.ShowDialog(this) != DialogResult.OK)
					return;

				FileInfo fileName = new FileInfo(dlg.FileName);
				PacketDocument.WriteTo(fileName);
				// The path is remembered only after the write succeeds.
				_FileName = fileName;
			}
			catch (Exception ex)
			{
				OnError(ex);
			}
		}


		private void OnExit(object sender, EventArgs e)
		{
			Close();
		}

		private void OnSavePicture(object sender, EventArgs e)
		{
			// The image-type filter is built once and reused; FileName is reset so the dialog
			// opens without the last name.
			if (string.IsNullOrEmpty(_PrintPictureFileDialog.Filter))
				_PrintPictureFileDialog.Filter = ImageUtilities.GetSaveFileDialogFilter(true);
			_PrintPictureFileDialog.FileName = null;
			if (_PrintPictureFileDialog.ShowDialog(this) != DialogResult.OK)
				return;
			string fileName = _PrintPictureFileDialog.FileName;

			Size imageSize;
			using (PacketSavePictureDialog frm = new PacketSavePictureDialog())
			{
				if (frm.ShowDialog(this) != DialogResult.OK)
					return;
				imageSize = frm.ImageSize;
			}
			PacketPrintDocument pd = GetPrintDocument();
			Logging.Assert(pd != null, "PrintDocument");
			// The print document is a shared field also used by print and preview, so its page
			// settings and its print controller are restored in the finally block.
			PageSettings oldSettings = pd.DefaultPageSettings;
			PrintController oldController = pd.PrintController;

			try
			{
				using (ImageFilePrintController c = new ImageFilePrintController(fileName))
				{
					Logging.Assert(imageSize.Width > 0, "ImageSize={0}", imageSize);
					// A height of zero or less means fit to content: the document is rendered once
					// with the chosen width and a zero height, and the returned size becomes the
					// image size.
					if (imageSize.Height <= 0)
					{
						PacketDocument doc = PacketDocument;
						Logging.Assert(doc != null, "PacketDocument");
						// Metafile output is measured on a metafile tied to the printer
						// measurement device context; bitmap output uses a one-pixel-high bitmap
						// purely as a drawing surface.
						if (c.IsMetafile)
						{
							using (MemoryStream ms = new MemoryStream())
							{
								Metafile mf = null;
								using (Graphics g = pd.PrinterSettings.CreateMeasurementGraphics())
								{
									IntPtr hdc = g.GetHdc();
									try
									{
										mf = new Metafile(ms, hdc);
									}
									finally
									{
										g.ReleaseHdc(hdc);
									}
								}
								using (Metafile emf = mf)
								using (Graphics g = Graphics.FromImage(emf))
								{
									imageSize = doc.Render(g, PacketRenderOptions.All, new Rectangle(0, 0, imageSize.Width, 0));
								}
							}
						}
						else
						{
							using (Bitmap bitmap = new Bitmap(imageSize.Width, 1))
							using (Graphics g = Graphics.FromImage(bitmap))
							{
								imageSize = doc.Render(g, PacketRenderOptions.All, new Rectangle(0, 0, imageSize.Width, 0));
							}
						}
					}

					Logging.Verbose("ImageSize={0}", imageSize);
					Logging.Assert(imageSize.Width > 0 && imageSize.Height > 0, "ImageSize={0}", imageSize);
					// A cloned page setup with paper exactly the image size and zero margins makes
					// the whole image one page.
					PageSettings ps = (PageSettings)oldSettings.Clone();
					ps.PaperSize = new PaperSize("image", imageSize.Width, imageSize.Height);
					ps.Margins = new Margins(0, 0, 0, 0);
					pd.DefaultPageSettings = ps;
					pd.PrintController = c;
					pd.Print();
				}
			}
			finally
			{
				// Restoring in finally keeps print and preview on their normal settings even when
				// export fails.
				pd.PacketDocument = null;
				pd.DefaultPageSettings = oldSettings;
				pd.PrintController = oldController;
			}
		}

		private void OnPrintPreview(object sender, EventArgs e)
		{
			using (PrintPreviewDialog frm = new PrintPreviewDialog())
			{
				PacketPrintDocument pd = GetPrintDocument();
				Logging.Assert(pd != null, "PrintDocument");
				// The dialogs may leave their own print controller on the shared document.
				PrintController oldController = pd.PrintController;
				try
				{
					frm.Document = pd;
					frm.UseAntiAlias = true;
					frm.StartPosition = FormStartPosition.Manual;
					// The preview takes the form bounds when the form is in normal state and opens
					// maximized otherwise.
					if (WindowState == FormWindowState.Normal)
						frm.Bounds = Bounds;
					else
						frm.WindowState = FormWindowState.Maximized;
					frm.ShowDialog(this);
				}
				finally
				{
					pd.PacketDocument = null;
					pd.PrintController = oldController;
				}
			}
		}

		private void OnPrint(object sender, EventArgs e)
		{
			using (PrintDialog dlg = new PrintDialog())
			{
				PacketPrintDocument pd = GetPrintDocument();
				Logging.Assert(pd != null, "PrintDocument");
				// The dialogs may leave their own print controller on the shared document.
				PrintController oldController = pd.PrintController;
				try
				{
					dlg.Document = pd;
					// Only page ranges are offered; current-page and selection printing are
					// disabled.
					dlg.AllowCurrentPage = false;
					dlg.AllowSelection = false;
					dlg.AllowSomePages = true;
					dlg.UseEXDialog = true;
					if (dlg.ShowDialog(this) != DialogResult.OK)
						return;

					pd.Print();
				}
				finally
				{
					pd.PacketDocument = null;
					pd.PrintController = oldController;
				}
			}
		}

		/// <summary>
		/// Whenever the product is unregistered, AboutForm is shown on each call. Registration is
		/// checked again after the dialog, so registering there removes the watermark.
		/// </summary>
		private PacketPrintDocument GetPrintDocument()
		{
			PacketPrintDocument pd = _PrintDocument;
			Logging.Assert(pd != null, "PrintDocument");
			PacketDocument doc = PacketDocument;
			Logging.Assert(doc != null, "PacketDocument");
			pd.PacketDocument = doc;

			ProductAssembly pa = ProductAssembly.Default;
			Logging.Assert(pa != null, "ProductAssembly");
			if (pa == null || !pa.IsRegistered)
			{
				using (AboutForm frm = new AboutForm())
				{
					frm.ShowDialog(this);
				}
			}
			if (pa == null || !pa.IsRegistered)
			{
				pd.WaterMarkText = Resources.WaterMarkText;
			}
			else
			{
				pd.WaterMarkText = null;
			}
			return pd;
		}


		private void OnEditMenuOpening(object sender, EventArgs e)
		{
			PacketDataGridView dg = _PacketDataGridView;
			PacketDocument doc = PacketDocument;
			_DeleteMenuItem.Enabled = dg.SelectedCells.Count > 0;
			// Delete hidden is enabled only when some packets are hidden.
			_DeleteAllHiddenMenuItem.Enabled = doc.Packets.Count > doc.Packets.CountVisible;
			PacketUISegment uis = _PropertyControl.CurrentUISegment;
			if (uis == null)
			{
				_SelectAllBySegmentNameMenuItem.Enabled = false;
				// Empty arguments keep placeholders out of the disabled item texts.
				_SelectAllBySegmentNameMenuItem.Text = string.Format(_SelectAllWithSegmentNameFormat, "");
				_SelectAllBySegmentNameValueMenuItem.Enabled = false;
				_SelectAllBySegmentNameValueMenuItem.Text = string.Format(_SelectAllWithSegmentNameValueFormat, "", "");
			}
			else
			{
				_SelectAllBySegmentNameMenuItem.Enabled = true;
				_SelectAllBySegmentNameMenuItem.Text = string.Format(_SelectAllWithSegmentNameFormat, uis.Name);
				_SelectAllBySegmentNameValueMenuItem.Enabled = true;
				_SelectAllBySegmentNameValueMenuItem.Text = string.Format(_SelectAllWithSegmentNameValueFormat, uis.Name, uis.Text);
			}
		}

		private void OnDelete(object sender, EventArgs e)
		{
			_PacketDataGridView.OnDelete(sender, e);
		}

		private void OnSelectAll(object sender, EventArgs e)
		{
			_PacketDataGridView.SelectAll();
		}

		private void OnDeleteAllInvisible(object sender, EventArgs e)
		{
			PacketDocument doc = PacketDocument;
			Logging.Assert(doc != null, "PacketDocument");
			doc.Packets.RemoveAllHidden();
		}

		private void OnSelectAllWithSegmentName(object sender, EventArgs e)
		{
			SelectAllWithSegment(false);
		}

		private void OnSelectAllWithSegmentNameValue(object sender, EventArgs e)
		{
			SelectAllWithSegment(true);
		}

		/// <summary>
		/// Selects every packet holding a segment at the current segment's name path; with
		/// compareValue, its display text must also equal the current segment's text.
		/// </summary>
		private void SelectAllWithSegment(bool compareValue)
		{
			PacketUISegment uis = _PropertyControl.CurrentUISegment;
			if (uis == null)
			{
				Logging.Fail("CurrentUISegment");
				return;
			}
			string name = uis.Name;
			if (string.IsNullOrEmpty(name))
			{
				Logging.Fail("CurrentUISegment.Name");
				return;
			}
			_PacketDataGridView.SelectAll(
				delegate(Packet packet)
				{
					PacketSegment segment = packet.Segments.FindByNamePath(name);
					if (segment == null)
						return false;
					if (compareValue && uis.Text != segment.DisplayText)
						return false;
					return true;
				});
		}

		private void OnViewMenuOpening(object sender, EventArgs e)
		{
			PacketDocument doc = PacketDocument;
			Logging.Assert(doc != null, "PacketDocument");
			// Check marks are read from the document each time, since New or Open can replace it.
			_ViewTimeRelativeMenuItem.Checked = doc.IsTimeRelative;
			_ViewEndPointsGroupByPortMenuItem.Checked = doc.IsEndPointGroupByPort;
		}

		private void OnViewTimeRelative(object sender, EventArgs e)
		{
			PacketDocument doc = PacketDocument;
			Logging.Assert(doc != null, "PacketDocument");
			// CheckOnClick toggles Checked before Click fires, so Checked already holds the new
			// state.
			doc.IsTimeRelative = _ViewTimeRelativeMenuItem.Checked;
		}

		private void OnViewEndPointsGroupByPort(object sender, EventArgs e)
		{
			PacketDocument doc = PacketDocument;
			Logging.Assert(doc != null, "PacketDocument");
			doc.IsEndPointGroupByPort = _ViewEndPointsGroupByPortMenuItem.Checked;
		}
	}
}
