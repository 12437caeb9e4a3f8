using System;
using System.Windows.Forms;
using ComboBoxListRegion;
using SMath.Control;

namespace Worksheet
{
    /// <summary>
    /// The host's part: registers the plug-in, opens the worksheet file named on the command line in
    /// a window (or, with --viewer, in the viewer form) and runs.
    /// </summary>
    internal static class Program
    {
        [STAThread]
        private static void Main(string[] args)
        {
            WorksheetControl.RegisterPlugin(new ComboBoxListPlugin());
            WorksheetControl sheet = new WorksheetControl { Dock = DockStyle.Fill };
            sheet.Open(args[0]);
            bool viewer = Array.IndexOf(args, "--viewer") > 0;
            Form form = viewer ? sheet.CreateViewer() : new Form { Text = args[0], Width = 640, Height = 560 };
            if (!viewer)
            {
                form.Controls.Add(sheet);
            }
            Application.Run(form);
        }
    }
}
