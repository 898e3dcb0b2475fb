/*
 * xUnit tests that drive a ToolbarsPanel through Host. They cover registering and unregistering
 * clients, which items and separators show, buttons following their linked model attributes,
 * clicks routed to the functions manager, editing mode, the supported properties, the XML written
 * for a button and the start of a drag. Each test builds its own Host in a using block, so every
 * form is disposed before the next test.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Windows.Forms;
using System.Xml;
using ParametersManager.Valorizations.Attributes;
using ParametersManager.Valorizations.Parameters;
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
                // With no clients the tool strip is already a child of the panel, but it stays
                // hidden while it holds no button.
                Assert.Same(host.Panel, toolStrip.Parent);
                Assert.False(toolStrip.Visible);
            }
        }

        [Fact]
        public void AbsoluteBinPathReadsIconsUnderIt()
        {
            using (Host host = new Host("A"))
            {
                Assert.NotNull(host.Button("Run").Image);
            }
        }

        [Fact]
        public void RegisterShowsEachDevicesButtonsInOrderAndHidesTheLeadingSeparator()
        {
            using (Host host = new Host("A", "B"))
            {
                // The six items are A's separator, Run, Open and Hidden, then B's separator and
                // Monitor; A's separator leads and is hidden, and Hidden is neither visible nor
                // enabled.
                Assert.Equal(6, host.Items.Length);
                Assert.IsType<ToolStripSeparator>(host.Items[0]);
                Assert.Equal("Run Open | Monitor", host.Shown);
                Assert.True(host.Button("Open").Enabled);
                Assert.False(host.Button("Hidden").Enabled);
            }
        }

        [Fact]
        public void RegisterTwiceOrWithoutToolbarAddsNothing()
        {
            using (Host host = new Host("A"))
            {
                host.Register("A", "NoToolbar");
                // Registering A a second time, or a client with no toolbar, leaves A's four items
                // as they were.
                Assert.Equal(4, host.Items.Length);
                Assert.Equal("Run Open", host.Shown);
            }
        }

        [Fact]
        public void UnregisterHidesOnlyThatDeviceAndASubDeviceCanComeBack()
        {
            using (Host host = new Host("A", "B"))
            {
                // A's first four items are kept as instances so that the test can show they are
                // not rebuilt when B is removed.
                ToolStripItem[] itemsOfA = host.Items.Take(4).ToArray();
                ToolStripButton monitor = host.Button("Monitor");
                host.Unregister("B");
                // An unknown client is ignored without throwing.
                host.Unregister("Unknown");
                Assert.Equal("Run Open", host.Shown);
                Assert.Equal(itemsOfA, host.Items);
                // Unregistering disposes B's Monitor button, and registering B again adds a new
                // one.
                Assert.True(monitor.IsDisposed);
                host.Register("B");
                Assert.Equal("Run Open | Monitor", host.Shown);
            }
        }

        [Fact]
        public void UnregisterTheFirstDeviceKeepsTheSubDeviceWithoutLeadingSeparator()
        {
            using (Host host = new Host("A", "B"))
            {
                host.Unregister("A");
                // With A gone, B's separator comes first, so it is hidden and only Monitor shows.
                Assert.Equal("Monitor", host.Shown);
            }
        }

        [Fact]
        public void BuildLayoutWritesTheToolStripPathAndDestroyLayoutStopsShowing()
        {
            using (Host host = new Host("A"))
            {
                IAttribute path = (IAttribute)host.ParametersManager.GetElement("MDL#Environment|CFG#DTMToolbar|ATB#toolStripControlPath");
                // BuildLayout stores the tool strip's path in this config attribute.
                Assert.Equal("TopToolStripPanel#deviceToolStrip", path.AsString());
                host.Panel.DestroyLayout();
                host.Register("B");
                // After DestroyLayout a newly registered client does not show until BuildLayout
                // runs again.
                Assert.Equal("Run Open", host.Shown);
                host.Panel.BuildLayout("test");
                Assert.Equal("Run Open | Monitor", host.Shown);
            }
        }

        [Fact]
        public void ButtonsFollowTheirLinkedAttributesUntilUnregistered()
        {
            using (Host host = new Host("A", "B"))
            {
                // Prefix of Run's attributes; the attribute name is appended to it. An empty
                // iconPath clears the image, a false state disables the button, and tooltip sets
                // the tooltip text.
                const string run = "MDL#AFunctions|GRP#ToolbarList|PRM#Run|ATB#";
                ToolStripButton button = host.Button("Run");
                host.SetAttribute(run + "iconPath", "");
                host.SetAttribute(run + "state", false);
                host.SetAttribute(run + "tooltip", "Go");
                host.SetAttribute("MDL#AFunctions|GRP#ToolbarList|PRM#Open|ATB#hidden", true);
                Assert.Null(button.Image);
                Assert.False(button.Enabled);
                Assert.Equal("Go", button.ToolTipText);
                Assert.False(host.Button("Open").Visible);

                ToolStripButton monitor = host.Button("Monitor");
                host.SetAttribute("MDL#BFunctions|GRP#ToolbarList|PRM#Monitor|ATB#checked", true);
                Assert.True(monitor.Checked);
                host.Unregister("B");
                host.SetAttribute("MDL#BFunctions|GRP#ToolbarList|PRM#Monitor|ATB#checked", false);
                // Once B is unregistered, the disposed Monitor keeps its last Checked value and no
                // longer follows the attribute.
                Assert.True(monitor.Checked);
                Assert.False(monitor.Visible);
            }
        }

        // Host.FunctionsManager is the first of the kernel's two functions managers.
        [Fact]
        public void ClickRunsTheFunctionOrDisplaysTheDialogBoxOnTheFirstFunctionsManager()
        {
            using (Host host = new Host("A"))
            {
                // Run's action executes the function A.Run, while Open's action is a dialog box,
                // so it displays A.Dialog instead.
                host.Button("Run").PerformClick();
                host.Button("Open").PerformClick();
                Assert.Equal(new[] { "A.Run" }, host.FunctionsManager.ExecutedFunctions);
                Assert.Equal(new[] { "A.Dialog" }, host.FunctionsManager.DisplayedDialogBoxes);
            }
        }

        [Fact]
        public void ToggleRunsPushDownThenPushUp()
        {
            using (Host host = new Host("B"))
            {
                ToolStripButton monitor = host.Button("Monitor");
                // The first click checks the button and runs B.Down; the second unchecks it and
                // runs B.Up.
                monitor.PerformClick();
                Assert.True(monitor.Checked);
                monitor.PerformClick();
                Assert.False(monitor.Checked);
                Assert.Equal(new[] { "B.Down", "B.Up" }, host.FunctionsManager.ExecutedFunctions);
            }
        }

        [Fact]
        public void EditingModeDisablesThenEnablesThePanel()
        {
            using (Host host = new Host())
            {
                // EDITING_MODE false disables the whole panel, and true enables it again.
                host.Panel.ApplyProperty("EDITING_MODE", false);
                Assert.False(host.Panel.Enabled);
                host.Panel.ApplyProperty("EDITING_MODE", true);
                Assert.True(host.Panel.Enabled);
            }
        }

        [Fact]
        public void OnlyRegisterAndUnregisterClientAreSupported()
        {
            using (Host host = new Host())
            {
                Assert.True(host.Panel.IsPropertySupported("REGISTER_CLIENT"));
                Assert.True(host.Panel.IsPropertySupported("UNREGISTER_CLIENT"));
                // ABSOLUTE_BIN_PATH is still accepted by ApplyProperty in Host, even though
                // IsPropertySupported reports false for it.
                Assert.False(host.Panel.IsPropertySupported("ABSOLUTE_BIN_PATH"));
            }
        }

        /// <summary>
        /// In each expected string, {0} becomes Host.Folder, since Path.Combine with an empty
        /// second part returns the first part unchanged.
        /// </summary>
        [Theory]
        [InlineData("MDL#AFunctions|GRP#ToolbarList|PRM#Open", "<StandardButton hasSeparator=\"False\" iconPath=\"{0}\" state=\"True\" tooltip=\"Open\" hidden=\"False\">"
            + "<actionOnClick isDialogBox=\"True\" functionId=\"\" dialogBoxId=\"A.Dialog\" /></StandardButton>")]
        [InlineData("MDL#BFunctions|GRP#ToolbarList|PRM#Monitor", "<ToggleButton hasSeparator=\"True\" iconPath=\"{0}\" state=\"True\" tooltip=\"Monitor\" hidden=\"False\" checked=\"False\">"
            + "<actionOnPushDown isDialogBox=\"False\" functionId=\"B.Down\" dialogBoxId=\"\" />"
            + "<actionOnPushUp isDialogBox=\"False\" functionId=\"B.Up\" dialogBoxId=\"\" /></ToggleButton>")]
        public void WriteButtonDescriptionWritesThePropertiesAndActions(string parameterPath, string expected)
        {
            using (Host host = new Host())
            {
                IParameter parameter = (IParameter)host.ParametersManager.GetElement(parameterPath);
                // The ButtonData is built directly, with the panel's linker and a click action
                // that does nothing, so only the written description is under test.
                ButtonData button = new ButtonData(host.Panel.Linker, Host.Folder, parameter, action => { });
                StringBuilder xml = new StringBuilder();
                // Omitting the declaration makes the output begin at the button element, as the
                // expected strings do.
                using (XmlWriter writer = XmlWriter.Create(xml, new XmlWriterSettings { OmitXmlDeclaration = true }))
                {
                    button.WriteButtonDescription(writer);
                }
                Assert.Equal(string.Format(expected, Path.Combine(Host.Folder, "")), xml.ToString());
            }
        }

        [Fact]
        public void BeginDragMakesThePanelVisible()
        {
            using (Host host = new Host())
            {
                host.Panel.Visible = false;
                // OnBeginDrag is protected on ToolStrip, so it is called by reflection; the panel,
                // hidden first, must become visible at the start of the drag.
                typeof(ToolStrip).GetMethod("OnBeginDrag", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(host.Panel.GetToolStrip(), new object[] { EventArgs.Empty });
                Assert.True(host.Panel.Visible);
            }
        }
    }
}
