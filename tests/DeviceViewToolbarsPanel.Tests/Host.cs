/*
 * Builds a kernel that holds a parameters manager loaded from Models.xml and two functions
 * managers, then joins a real ToolbarsPanel to it inside a shown form. The constructor sets the
 * bin path and the parameters manager id, registers the given clients and only then builds the
 * layout. Tests read the panel's tool strip through Items, Shown and Button, and drive the panel
 * through Register, Unregister and SetAttribute. Dispose disposes the form and the panel with it.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using ArchitectureLayer;
using DD.FM.Architecture;
using ParametersManager;
using ParametersManager.Valorizations.Attributes;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace DeviceViewToolbarsPanel.Tests
{
    /// <summary>
    /// Joins a real ToolbarsPanel to the host framework's stand-ins as the example host does, in a shown form.
    /// </summary>
    public sealed class Host : IDisposable
    {
        /// <summary>
        /// BaseDirectory is the folder of the test assembly, so Models.xml and the files under the
        /// bin path are read from beside the test binaries.
        /// </summary>
        public static readonly string Folder = AppDomain.CurrentDomain.BaseDirectory;

        /// <summary>
        /// Field initializers run before the constructor body, so the parameters manager is already
        /// loaded when the kernel receives it.
        /// </summary>
        public readonly ParametersManagerBrick ParametersManager = new ParametersManagerBrick(Path.Combine(Folder, "Models.xml"));
        public readonly FunctionsManagerBrick FunctionsManager;
        public readonly ToolbarsPanel Panel = new ToolbarsPanel { Dock = DockStyle.Top };
        private readonly Form form = new Form();

        public Host(params string[] clients)
        {
            Kernel kernel = new Kernel();
            kernel.ElementsProvider.Add(ParametersManager);
            FunctionsManager = new FunctionsManagerBrick(ParametersManager);
            kernel.ElementsProvider.Add(FunctionsManager);
            // This second functions manager is held only by the kernel, so nothing it records can
            // be reached from the tests.
            kernel.ElementsProvider.Add(new FunctionsManagerBrick(ParametersManager));
            form.Controls.Add(Panel);
            Panel.SetKernel(kernel);
            // ToolStripItem.Visible is true only while the item's owner is also shown, so without
            // showing the form, Shown would list nothing.
            form.Show();
            Panel.ApplyProperty("ABSOLUTE_BIN_PATH", Folder);
            Panel.ApplyProperty("EXTRADATA_PM_ID", ParametersManager.Id);
            Register(clients);
            // Clients registered above are added before the layout exists, and BuildLayout is what
            // shows them.
            Panel.BuildLayout("test");
        }

        public ToolStripItem[] Items
        {
            get { return Panel.GetToolStrip().Items.Cast<ToolStripItem>().ToArray(); }
        }

        /// <summary>
        /// The visible items, a separator as "|", a button as its tooltip.
        /// </summary>
        public string Shown
        {
            // With clients A and B, for example, the leading separator is hidden and the other
            // items give "Run Open | Monitor".
            get { return string.Join(" ", Items.Where(item => item.Visible).Select(item => item is ToolStripSeparator ? "|" : item.ToolTipText)); }
        }

        public ToolStripButton Button(string tooltip)
        {
            // Single throws when no button, or more than one button, has this tooltip.
            return Items.OfType<ToolStripButton>().Single(button => button.ToolTipText == tooltip);
        }

        public void Register(params string[] clients)
        {
            foreach (string client in clients)
            {
                // Each client id is passed wrapped in a one-element object array.
                Panel.ApplyProperty("REGISTER_CLIENT", new object[] { client });
            }
        }

        public void Unregister(string client)
        {
            Panel.ApplyProperty("UNREGISTER_CLIENT", new object[] { client });
        }

        /// <summary>
        /// A path with no element gives null and then throws NullReferenceException, and a path to
        /// a group or parameter throws InvalidCastException; SetValue raises Changed, which reaches
        /// the panel through its linker.
        /// </summary>
        public void SetAttribute(string path, object value)
        {
            ((ExtendedAttribute)ParametersManager.GetElement(path)).SetValue(value);
        }

        public void Dispose()
        {
            form.Dispose();
        }
    }
}
