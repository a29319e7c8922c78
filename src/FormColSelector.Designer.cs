namespace NetbankSorter
{
    partial class FormColSelector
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
            this.labelLong = new System.Windows.Forms.Label();
            this.labelListBox = new System.Windows.Forms.Label();
            this.listBoxColumn = new System.Windows.Forms.ListBox();
            this.labelPreview = new System.Windows.Forms.Label();
            this.listBoxPreview = new System.Windows.Forms.ListBox();
            this.buttonOk = new System.Windows.Forms.Button();
            this.buttonSkip = new System.Windows.Forms.Button();
            this.buttonCancel = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // labelLong
            // 
            this.labelLong.Location = new System.Drawing.Point(12, 9);
            this.labelLong.Name = "labelLong";
            this.labelLong.Size = new System.Drawing.Size(600, 36);
            // 
            // labelListBox
            // 
            this.labelListBox.Location = new System.Drawing.Point(12, 50);
            this.labelListBox.Name = "labelListBox";
            this.labelListBox.Size = new System.Drawing.Size(200, 20);
            // 
            // listBoxColumn
            // 
            this.listBoxColumn.Location = new System.Drawing.Point(12, 73);
            this.listBoxColumn.Name = "listBoxColumn";
            this.listBoxColumn.Size = new System.Drawing.Size(200, 250);
            this.listBoxColumn.SelectedIndexChanged += new System.EventHandler(this.listBoxColumn_SelectedIndexChanged);
            // 
            // labelPreview
            // 
            this.labelPreview.Location = new System.Drawing.Point(222, 50);
            this.labelPreview.Name = "labelPreview";
            this.labelPreview.Size = new System.Drawing.Size(200, 20);
            // 
            // listBoxPreview
            // 
            this.listBoxPreview.Location = new System.Drawing.Point(222, 73);
            this.listBoxPreview.Name = "listBoxPreview";
            this.listBoxPreview.Size = new System.Drawing.Size(390, 250);
            // 
            // buttonOk
            // 
            this.buttonOk.Location = new System.Drawing.Point(292, 333);
            this.buttonOk.Name = "buttonOk";
            this.buttonOk.Size = new System.Drawing.Size(100, 28);
            this.buttonOk.Text = "OK";
            this.buttonOk.Click += new System.EventHandler(this.buttonOk_Click);
            // 
            // buttonSkip
            // 
            this.buttonSkip.Location = new System.Drawing.Point(402, 333);
            this.buttonSkip.Name = "buttonSkip";
            this.buttonSkip.Size = new System.Drawing.Size(100, 28);
            this.buttonSkip.Text = "スキップ";
            this.buttonSkip.Click += new System.EventHandler(this.buttonSkip_Click);
            // 
            // buttonCancel
            // 
            this.buttonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.buttonCancel.Location = new System.Drawing.Point(512, 333);
            this.buttonCancel.Name = "buttonCancel";
            this.buttonCancel.Size = new System.Drawing.Size(100, 28);
            this.buttonCancel.Text = "キャンセル";
            // 
            // FormColSelector
            // 
            this.CancelButton = this.buttonCancel;
            this.ClientSize = new System.Drawing.Size(624, 371);
            this.Controls.Add(this.labelLong);
            this.Controls.Add(this.labelListBox);
            this.Controls.Add(this.listBoxColumn);
            this.Controls.Add(this.labelPreview);
            this.Controls.Add(this.listBoxPreview);
            this.Controls.Add(this.buttonOk);
            this.Controls.Add(this.buttonSkip);
            this.Controls.Add(this.buttonCancel);
            this.Name = "FormColSelector";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.ResumeLayout(false);
        }

        private System.Windows.Forms.Label labelLong;
        private System.Windows.Forms.Label labelListBox;
        private System.Windows.Forms.ListBox listBoxColumn;
        private System.Windows.Forms.Label labelPreview;
        private System.Windows.Forms.ListBox listBoxPreview;
        private System.Windows.Forms.Button buttonOk;
        private System.Windows.Forms.Button buttonSkip;
        private System.Windows.Forms.Button buttonCancel;
    }
}
