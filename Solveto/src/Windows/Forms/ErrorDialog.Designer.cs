using System.ComponentModel;
namespace Solveto.Windows.Forms
{
	partial class ErrorDialog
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
			if (disposing && (_IconPictureBox.Image != null))
			{
				_IconPictureBox.Image.Dispose();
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
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ErrorDialog));
			this._IconPictureBox = new System.Windows.Forms.PictureBox();
			this._MessageLabel = new System.Windows.Forms.Label();
			this._CancelButton = new System.Windows.Forms.Button();
			this._OKButton = new System.Windows.Forms.Button();
			this._BreakButton = new System.Windows.Forms.Button();
			((System.ComponentModel.ISupportInitialize)(this._IconPictureBox)).BeginInit();
			this.SuspendLayout();
			// 
			// _IconPictureBox
			// 
			resources.ApplyResources(this._IconPictureBox, "_IconPictureBox");
			this._IconPictureBox.Name = "_IconPictureBox";
			this._IconPictureBox.TabStop = false;
			// 
			// _MessageLabel
			// 
			resources.ApplyResources(this._MessageLabel, "_MessageLabel");
			this._MessageLabel.Name = "_MessageLabel";
			this._MessageLabel.UseMnemonic = false;
			// 
			// _CancelButton
			// 
			resources.ApplyResources(this._CancelButton, "_CancelButton");
			this._CancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this._CancelButton.Name = "_CancelButton";
			this._CancelButton.UseVisualStyleBackColor = true;
			// 
			// _OKButton
			// 
			resources.ApplyResources(this._OKButton, "_OKButton");
			this._OKButton.DialogResult = System.Windows.Forms.DialogResult.OK;
			this._OKButton.Name = "_OKButton";
			this._OKButton.UseVisualStyleBackColor = true;
			this._OKButton.Click += new System.EventHandler(this.OnOK);
			// 
			// _BreakButton
			// 
			resources.ApplyResources(this._BreakButton, "_BreakButton");
			this._BreakButton.Name = "_BreakButton";
			this._BreakButton.UseVisualStyleBackColor = true;
			this._BreakButton.Click += new System.EventHandler(this.OnBreak);
			// 
			// ErrorDialog
			// 
			this.AcceptButton = this._OKButton;
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.CancelButton = this._CancelButton;
			this.ControlBox = false;
			this.Controls.Add(this._BreakButton);
			this.Controls.Add(this._OKButton);
			this.Controls.Add(this._CancelButton);
			this.Controls.Add(this._MessageLabel);
			this.Controls.Add(this._IconPictureBox);
			this.Icon = null;
			this.Name = "ErrorDialog";
			((System.ComponentModel.ISupportInitialize)(this._IconPictureBox)).EndInit();
			this.ResumeLayout(false);

		}

		#endregion

		private System.Windows.Forms.PictureBox _IconPictureBox;
		private System.Windows.Forms.Label _MessageLabel;
		private System.Windows.Forms.Button _CancelButton;
		private System.Windows.Forms.Button _OKButton;
		private System.Windows.Forms.Button _BreakButton;
	}
}
