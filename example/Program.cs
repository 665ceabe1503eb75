// Example host. It does the part of CANoe's panel that holds the plug-in and no more: a form
// sized to the control, holding one ADuC7038Downloader, run in the message loop.

using System;
using System.Windows.Forms;
using ADuC7038Controls;

namespace ADuC7038Example
{
    static class Program
    {
        /// <summary>	Shows the downloader until Exit quits CANoe. </summary>

        [STAThread]
        static void Main()
        {
            ADuC7038Downloader downloader = new ADuC7038Downloader();
            Form form = new Form();
            form.Text = "ADuC703x Downloader";
            form.ClientSize = downloader.Size;
            form.Controls.Add(downloader);
            Application.Run(form);
        }
    }
}
