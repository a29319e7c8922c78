namespace NetbankSorter
{
    partial class Form1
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
            this.labelExport = new System.Windows.Forms.Label();
            this.comboBoxExport = new System.Windows.Forms.ComboBox();
            this.buttonConfig = new System.Windows.Forms.Button();
            this.labelConfigPath = new System.Windows.Forms.Label();
            this.buttonConvert = new System.Windows.Forms.Button();
            this.labelUserFormat = new System.Windows.Forms.Label();
            this.listBoxUserFormat = new System.Windows.Forms.ListBox();
            this.buttonDelete = new System.Windows.Forms.Button();
            this.textBoxMsg = new System.Windows.Forms.TextBox();
            this.SuspendLayout();
            // 
            // labelExport
            // 
            this.labelExport.Location = new System.Drawing.Point(12, 15);
            this.labelExport.Name = "labelExport";
            this.labelExport.Size = new System.Drawing.Size(100, 20);
            this.labelExport.Text = "出力形式";
            // 
            // comboBoxExport
            // 
            this.comboBoxExport.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBoxExport.Location = new System.Drawing.Point(118, 12);
            this.comboBoxExport.Name = "comboBoxExport";
            this.comboBoxExport.Size = new System.Drawing.Size(300, 20);
            // 
            // buttonConfig
            // 
            this.buttonConfig.Location = new System.Drawing.Point(12, 45);
            this.buttonConfig.Name = "buttonConfig";
            this.buttonConfig.Size = new System.Drawing.Size(200, 28);
            this.buttonConfig.Text = "振り分け設定ファイルの選択";
            this.buttonConfig.Click += new System.EventHandler(this.buttonConfig_Click);
            // 
            // labelConfigPath
            // 
            this.labelConfigPath.Location = new System.Drawing.Point(218, 51);
            this.labelConfigPath.Name = "labelConfigPath";
            this.labelConfigPath.Size = new System.Drawing.Size(400, 20);
            this.labelConfigPath.Text = "(未選択)";
            // 
            // buttonConvert
            // 
            this.buttonConvert.Location = new System.Drawing.Point(12, 80);
            this.buttonConvert.Name = "buttonConvert";
            this.buttonConvert.Size = new System.Drawing.Size(200, 28);
            this.buttonConvert.Text = "CSVファイルの変換";
            this.buttonConvert.Click += new System.EventHandler(this.buttonConvert_Click);
            // 
            // labelUserFormat
            // 
            this.labelUserFormat.Location = new System.Drawing.Point(12, 120);
            this.labelUserFormat.Name = "labelUserFormat";
            this.labelUserFormat.Size = new System.Drawing.Size(200, 20);
            this.labelUserFormat.Text = "登録済みの形式";
            // 
            // listBoxUserFormat
            // 
            this.listBoxUserFormat.Location = new System.Drawing.Point(12, 143);
            this.listBoxUserFormat.Name = "listBoxUserFormat";
            this.listBoxUserFormat.Size = new System.Drawing.Size(200, 160);
            // 
            // buttonDelete
            // 
            this.buttonDelete.Location = new System.Drawing.Point(12, 310);
            this.buttonDelete.Name = "buttonDelete";
            this.buttonDelete.Size = new System.Drawing.Size(200, 28);
            this.buttonDelete.Text = "選択した形式の削除";
            this.buttonDelete.Click += new System.EventHandler(this.buttonDelete_Click);
            // 
            // textBoxMsg
            // 
            this.textBoxMsg.Location = new System.Drawing.Point(218, 80);
            this.textBoxMsg.Multiline = true;
            this.textBoxMsg.Name = "textBoxMsg";
            this.textBoxMsg.ReadOnly = true;
            this.textBoxMsg.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
            this.textBoxMsg.Size = new System.Drawing.Size(400, 258);
            // 
            // Form1
            // 
            this.ClientSize = new System.Drawing.Size(630, 350);
            this.Controls.Add(this.labelExport);
            this.Controls.Add(this.comboBoxExport);
            this.Controls.Add(this.buttonConfig);
            this.Controls.Add(this.labelConfigPath);
            this.Controls.Add(this.buttonConvert);
            this.Controls.Add(this.labelUserFormat);
            this.Controls.Add(this.listBoxUserFormat);
            this.Controls.Add(this.buttonDelete);
            this.Controls.Add(this.textBoxMsg);
            this.Name = "Form1";
            this.Text = "NetbankSorter";
            this.Load += new System.EventHandler(this.Form1_Load);
            this.FormClosed += new System.Windows.Forms.FormClosedEventHandler(this.Form1_FormClosed);
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        private System.Windows.Forms.Label labelExport;
        private System.Windows.Forms.ComboBox comboBoxExport;
        private System.Windows.Forms.Button buttonConfig;
        private System.Windows.Forms.Label labelConfigPath;
        private System.Windows.Forms.Button buttonConvert;
        private System.Windows.Forms.Label labelUserFormat;
        private System.Windows.Forms.ListBox listBoxUserFormat;
        private System.Windows.Forms.Button buttonDelete;
        private System.Windows.Forms.TextBox textBoxMsg;
    }
}
