using System.Windows.Forms;

namespace DeviceViewToolbarsPanel
{
    /// <summary>
    /// Toolbars Panel Interface..
    /// </summary>
    interface IToolbarsPanel
    {
        /// <summary>
        /// This function get the pointer on the toolstrip panel.
        /// </summary>
        /// <returns>The toolstrip form which host the toolbar.</returns>
        ToolStrip GetToolStrip();
    }
}
