/*
 * Code-behind for a help dialog whose only behaviour is closing itself when its close button is
 * clicked.
 */
using System;
using System.Windows.Forms;

namespace MemoCommonUpdater
{
    public partial class HowCreateZipFileForm : Form
    {
        public HowCreateZipFileForm()
        {
            InitializeComponent();
        }

        private void CloseButton_Click(object sender, EventArgs e)
        {
            this.Close();
        }
    }
}
