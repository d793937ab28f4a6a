namespace DataExchange
{
    partial class frmMain
    {
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(frmMain));
            this.grpbxSourceDB = new System.Windows.Forms.GroupBox();
            this.txtbxV2DataSource = new System.Windows.Forms.TextBox();
            this.grpbxDestinationDB = new System.Windows.Forms.GroupBox();
            this.label2 = new System.Windows.Forms.Label();
            this.btnImport = new System.Windows.Forms.Button();
            this.statusStrip1 = new System.Windows.Forms.StatusStrip();
            this.grpbxSourceDB.SuspendLayout();
            this.grpbxDestinationDB.SuspendLayout();
            this.SuspendLayout();
            // 
            // grpbxSourceDB
            // 
            this.grpbxSourceDB.Controls.Add(this.txtbxV2DataSource);
            this.grpbxSourceDB.Location = new System.Drawing.Point(11, 11);
            this.grpbxSourceDB.Name = "grpbxSourceDB";
            this.grpbxSourceDB.Size = new System.Drawing.Size(429, 80);
            this.grpbxSourceDB.TabIndex = 2;
            this.grpbxSourceDB.TabStop = false;
            this.grpbxSourceDB.Text = "单机版系统安装路径";
            // 
            // txtbxV2DataSource
            // 
            this.txtbxV2DataSource.Font = new System.Drawing.Font("宋体", 18F);
            this.txtbxV2DataSource.Location = new System.Drawing.Point(29, 22);
            this.txtbxV2DataSource.Multiline = true;
            this.txtbxV2DataSource.Name = "txtbxV2DataSource";
            this.txtbxV2DataSource.Size = new System.Drawing.Size(387, 35);
            this.txtbxV2DataSource.TabIndex = 0;
            // 
            // grpbxDestinationDB
            // 
            this.grpbxDestinationDB.Controls.Add(this.label2);
            this.grpbxDestinationDB.Location = new System.Drawing.Point(11, 97);
            this.grpbxDestinationDB.Name = "grpbxDestinationDB";
            this.grpbxDestinationDB.Size = new System.Drawing.Size(429, 80);
            this.grpbxDestinationDB.TabIndex = 3;
            this.grpbxDestinationDB.TabStop = false;
            this.grpbxDestinationDB.Text = "注意事项";
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Font = new System.Drawing.Font("宋体", 10F);
            this.label2.Location = new System.Drawing.Point(27, 24);
            this.label2.MaximumSize = new System.Drawing.Size(380, 0);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(378, 28);
            this.label2.TabIndex = 0;
            this.label2.Text = "                                                        ";
            // 
            // btnImport
            // 
            this.btnImport.Font = new System.Drawing.Font("宋体", 18F, System.Drawing.FontStyle.Bold);
            this.btnImport.ForeColor = System.Drawing.Color.DodgerBlue;
            this.btnImport.Location = new System.Drawing.Point(444, 20);
            this.btnImport.Name = "btnImport";
            this.btnImport.Size = new System.Drawing.Size(157, 157);
            this.btnImport.TabIndex = 0;
            this.btnImport.Text = "开始升级";
            this.btnImport.UseVisualStyleBackColor = true;
            this.btnImport.Click += new System.EventHandler(this.btnImport_Click);
            // 
            // statusStrip1
            // 
            this.statusStrip1.Location = new System.Drawing.Point(0, 186);
            this.statusStrip1.Name = "statusStrip1";
            this.statusStrip1.Size = new System.Drawing.Size(616, 22);
            this.statusStrip1.TabIndex = 4;
            this.statusStrip1.Text = "statusStrip1";
            // 
            // frmMain
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(616, 208);
            this.Controls.Add(this.statusStrip1);
            this.Controls.Add(this.btnImport);
            this.Controls.Add(this.grpbxDestinationDB);
            this.Controls.Add(this.grpbxSourceDB);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.Name = "frmMain";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "领导干部信息库单机版升级工具";
            this.Load += new System.EventHandler(this.frmMain_Load);
            this.grpbxSourceDB.ResumeLayout(false);
            this.grpbxSourceDB.PerformLayout();
            this.grpbxDestinationDB.ResumeLayout(false);
            this.grpbxDestinationDB.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        private System.Windows.Forms.GroupBox grpbxSourceDB;
        private System.Windows.Forms.TextBox txtbxV2DataSource;
        private System.Windows.Forms.GroupBox grpbxDestinationDB;
        private System.Windows.Forms.Button btnImport;
        private System.Windows.Forms.StatusStrip statusStrip1;
        private System.Windows.Forms.Label label2;
    }
}
