/*
 * Hosts a toolbars panel in a form: a kernel gets a parameters manager and a functions manager
 * built on it, the panel receives that kernel, the bin path, the manager's id and each client id,
 * and its layout is built when the form is shown and destroyed when it closes.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using ArchitectureLayer;
using DD.FM.Architecture;
using DeviceViewToolbarsPanel;
using ParametersManager;

namespace ToolbarsPanelHost
{
    /// <summary>
    /// Example host: does the device-view host's part for the toolbars panel, and no more.
    /// Arguments: [models XML file] [client id ...]
    /// </summary>
    internal static class Program
    {
        [STAThread]
        private static void Main(string[] args)
        {
            string binPath = AppDomain.CurrentDomain.BaseDirectory;
            // The first argument names the models file; with no arguments it falls back to
            // Models.xml in the application's base directory.
            ParametersManagerBrick parametersManager = new ParametersManagerBrick(args.Length > 0 ? args[0] : Path.Combine(binPath, "Models.xml"));
            Kernel kernel = new Kernel();
            kernel.ElementsProvider.Add(parametersManager);
            kernel.ElementsProvider.Add(new FunctionsManagerBrick(parametersManager));

            Form form = new Form { Text = "ToolbarsPanelHost" };
            ToolbarsPanel panel = new ToolbarsPanel { Dock = DockStyle.Top };
            form.Controls.Add(panel);
            panel.SetKernel(kernel);

            panel.ApplyProperty("ABSOLUTE_BIN_PATH", binPath);
            panel.ApplyProperty("EXTRADATA_PM_ID", parametersManager.Id);
            // Arguments after the first are client ids; with zero or one argument, DeviceA and
            // DeviceB are registered instead.
            foreach (string clientId in args.Length > 1 ? args.Skip(1) : new[] { "DeviceA", "DeviceB" })
            {
                panel.ApplyProperty("REGISTER_CLIENT", new object[] { clientId });
            }

            // Building on Shown means it runs when the form is first displayed, passing the form's
            // title.
            form.Shown += (sender, e) => panel.BuildLayout(form.Text);
            form.FormClosed += (sender, e) => panel.DestroyLayout();
            Application.Run(form);
        }
    }
}
