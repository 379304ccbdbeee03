using System;
using System.Windows.Forms;
using ComDriver;

namespace UpdaterNORRORIO
{
    static class Program
    {
        [STAThread]
        static void Main()
        {
            // USB ports need the device notifier before any of them is made.
            USBPortGeneric.Initialize();
            Application.EnableVisualStyles();
            Application.Run(new MainForm());
        }
    }
}
