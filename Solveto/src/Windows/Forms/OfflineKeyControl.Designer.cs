using System.ComponentModel;
namespace Solveto.Windows.Forms
{
	partial class OfflineKeyControl
	{
		/// <summary> 
		/// 必要なデザイナ変数です。
		/// </summary>
		private IContainer components = null;

		/// <summary> 
		/// 使用中のリソースをすべてクリーンアップします。
		/// </summary>
		/// <param name="disposing">マネージ リソースが破棄される場合 true、破棄されない場合は false です。</param>
		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		#region Windows フォーム デザイナで生成されたコード

		/// <summary> 
		/// デザイナ サポートに必要なメソッドです。このメソッドの内容を 
		/// コード エディタで変更しないでください。
		/// </summary>
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(OfflineKeyControl));
			this.label1 = new System.Windows.Forms.Label();
			this._TableLayoutPanel = new System.Windows.Forms.TableLayoutPanel();
			this._OfflineKeyLink = new System.Windows.Forms.LinkLabel();
			this._MacAddress = new System.Windows.Forms.TextBox();
			this.label2 = new System.Windows.Forms.Label();
			this.label3 = new System.Windows.Forms.Label();
			this.button1 = new System.Windows.Forms.Button();
			this.label4 = new System.Windows.Forms.Label();
			this.label5 = new System.Windows.Forms.Label();
			this._MailAddress = new System.Windows.Forms.TextBox();
			this._ProductKey = new System.Windows.Forms.TextBox();
			this._TableLayoutPanel.SuspendLayout();
			this.SuspendLayout();
			// 
			// label1
			// 
			resources.ApplyResources(this.label1, "label1");
			this._TableLayoutPanel.SetColumnSpan(this.label1, 2);
			this.label1.Name = "label1";
			// 
			// _TableLayoutPanel
			// 
			resources.ApplyResources(this._TableLayoutPanel, "_TableLayoutPanel");
			this._TableLayoutPanel.Controls.Add(this.label1, 0, 0);
			this._TableLayoutPanel.Controls.Add(this.label2, 0, 1);
			this._TableLayoutPanel.Controls.Add(this._MacAddress, 1, 1);
			this._TableLayoutPanel.Controls.Add(this.label3, 0, 2);
			this._TableLayoutPanel.Controls.Add(this.button1, 0, 3);
			this._TableLayoutPanel.Controls.Add(this.label4, 0, 4);
			this._TableLayoutPanel.Controls.Add(this.label5, 0, 5);
			this._TableLayoutPanel.Controls.Add(this._MailAddress, 1, 4);
			this._TableLayoutPanel.Controls.Add(this._ProductKey, 1, 5);
			this._TableLayoutPanel.Controls.Add(this._OfflineKeyLink, 2, 2);
			this._TableLayoutPanel.Name = "_TableLayoutPanel";
			// 
			// OfflineKeyLink
			// 
			resources.ApplyResources(this._OfflineKeyLink, "_OfflineKeyLink");
			this._TableLayoutPanel.SetRowSpan(this._OfflineKeyLink, 2);
			this._OfflineKeyLink.Name = "_OfflineKeyLink";
			this._OfflineKeyLink.TabStop = true;
			this._OfflineKeyLink.UseMnemonic = false;
			this._OfflineKeyLink.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.OnOfflineKeyLinkClicked);
			// 
			// _MacAddress
			// 
			resources.ApplyResources(this._MacAddress, "_MacAddress");
			this._MacAddress.Name = "_MacAddress";
			this._MacAddress.ReadOnly = true;
			// 
			// label2
			// 
			resources.ApplyResources(this.label2, "label2");
			this.label2.Name = "label2";
			// 
			// label3
			// 
			resources.ApplyResources(this.label3, "label3");
			this.label3.Name = "label3";
			// 
			// button1
			// 
			resources.ApplyResources(this.button1, "button1");
			this.button1.Name = "button1";
			this.button1.UseVisualStyleBackColor = true;
			this.button1.Click += new System.EventHandler(this.OnCopyUrlToClipboard);
			// 
			// label4
			// 
			resources.ApplyResources(this.label4, "label4");
			this.label4.Name = "label4";
			// 
			// label5
			// 
			resources.ApplyResources(this.label5, "label5");
			this.label5.Name = "label5";
			// 
			// MailAddress
			// 
			resources.ApplyResources(this._MailAddress, "_MailAddress");
			this._MailAddress.Name = "_MailAddress";
			// 
			// ProductKey
			// 
			resources.ApplyResources(this._ProductKey, "_ProductKey");
			this._ProductKey.Name = "_ProductKey";
			// 
			// OfflineKeyControl
			// 
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Controls.Add(this._TableLayoutPanel);
			this.Name = "OfflineKeyControl";
			this._TableLayoutPanel.ResumeLayout(false);
			this._TableLayoutPanel.PerformLayout();
			this.ResumeLayout(false);

		}

		#endregion

		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.TableLayoutPanel _TableLayoutPanel;
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.TextBox _MacAddress;
		private System.Windows.Forms.Label label3;
		private System.Windows.Forms.LinkLabel _OfflineKeyLink;
		private System.Windows.Forms.Button button1;
		private System.Windows.Forms.Label label4;
		private System.Windows.Forms.Label label5;
		private System.Windows.Forms.TextBox _MailAddress;
		private System.Windows.Forms.TextBox _ProductKey;
	}
}
