namespace AttachDb
{
	 partial class Form_AttchDb:System.Windows.Forms.Form
	{
		/// <summary>
		/// 必需的设计器变量。
		/// </summary>
		private System.ComponentModel.IContainer components = null;

		/// <summary>
		/// 清理所有正在使用的资源。
		/// </summary>
		/// <param name="disposing">如果应释放托管资源，为 true；否则为 false。</param>
		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		#region Windows 窗体设计器生成的代码

		/// <summary>
		/// 设计器支持所需的方法 - 不要
		/// 使用代码编辑器修改此方法的内容。
		/// </summary>
		private void InitializeComponent()
		{
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(Form_AttchDb));
            this.label_Sysinfo = new System.Windows.Forms.Label();
            this.pBar = new System.Windows.Forms.ProgressBar();
            this.masterDataSetBindingSource = new System.Windows.Forms.BindingSource(this.components);
            ((System.ComponentModel.ISupportInitialize)(this.masterDataSetBindingSource)).BeginInit();
            this.SuspendLayout();
            // 
            // label_Sysinfo
            // 
            this.label_Sysinfo.Font = new System.Drawing.Font("宋体", 9F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
            this.label_Sysinfo.Location = new System.Drawing.Point(6, 9);
            this.label_Sysinfo.Name = "label_Sysinfo";
            this.label_Sysinfo.Size = new System.Drawing.Size(345, 49);
            this.label_Sysinfo.TabIndex = 0;
            this.label_Sysinfo.Text = "附加数据库";
            // 
            // pBar
            // 
            this.pBar.Location = new System.Drawing.Point(8, 61);
            this.pBar.Name = "pBar";
            this.pBar.Size = new System.Drawing.Size(330, 10);
            this.pBar.TabIndex = 1;
            this.pBar.Value = 100;
            // 
            // Form_AttchDb
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(363, 105);
            this.Controls.Add(this.pBar);
            this.Controls.Add(this.label_Sysinfo);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MaximizeBox = false;
            this.Name = "Form_AttchDb";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "附加数据库";
            this.Shown += new System.EventHandler(this.Form_AttchDb_Shown);
            this.Activated += new System.EventHandler(this.Form_AttchDb_Activated);
            this.Load += new System.EventHandler(this.Form_AttchDb_Load);
            ((System.ComponentModel.ISupportInitialize)(this.masterDataSetBindingSource)).EndInit();
            this.ResumeLayout(false);

		}
		
		#endregion
		
		private System.Windows.Forms.Label label_Sysinfo;
		private System.Windows.Forms.ProgressBar pBar;
		

        private System.Windows.Forms.BindingSource masterDataSetBindingSource;
	}
}
