// Entry point of the upgrade tool: opens its only form, frmMain.
using System;
using System.Windows.Forms;

namespace DataExchange
{
    static class Program
    {
        [STAThread]
        static void Main()
        {
            Application.Run(new frmMain());
        }
    }
}
