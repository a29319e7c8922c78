/*
 * Starts the app on an STA thread with visual styles on, then runs Form1 as the main window until
 * it closes.
 */
using System;
using System.Windows.Forms;

namespace NetbankSorter
{
    static class Program
    {
        /// <summary>
        /// アプリケーションのメイン エントリ ポイントです。
        /// </summary>
        [STAThread]
        static void Main()
        {
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            Application.Run(new Form1());
        }
    }
}
