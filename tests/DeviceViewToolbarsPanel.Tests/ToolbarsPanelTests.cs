using System.Windows.Forms;
using Xunit;

namespace DeviceViewToolbarsPanel.Tests
{
    public class ToolbarsPanelTests
    {
        [Fact]
        public void StartShowsTheToolStripHiddenWhileItHoldsNoButton()
        {
            using (Host host = new Host())
            {
                ToolStrip toolStrip = host.Panel.GetToolStrip();
                Assert.Same(host.Panel, toolStrip.Parent);
                Assert.False(toolStrip.Visible);
            }
        }
    }
}
