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

        [Fact]
        public void AbsoluteBinPathConnectsTheFirstFunctionsManagerAndReadsIconsUnderIt()
        {
            using (Host host = new Host("A"))
            {
                ToolStripButton run = host.Button("Run");
                Assert.NotNull(run.Image);
                run.PerformClick();
                Assert.Equal(new[] { "A.Run" }, host.FunctionsManager.ExecutedFunctions);
            }
        }
    }
}
