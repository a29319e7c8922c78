using System;
using System.Windows.Forms;

namespace NetbankSorter
{
    /// <summary>
    /// Asks for the name under which a new CSV format is stored; OK puts the text into nameResult.
    /// </summary>
    public partial class FormBankName : Form
    {
        public string nameResult = "";

        public FormBankName()
        {
            InitializeComponent();
        }

        private void buttonOk_Click(object sender, EventArgs e)
        {
            nameResult = textBoxName.Text;
            DialogResult = DialogResult.OK;
        }
    }
}
