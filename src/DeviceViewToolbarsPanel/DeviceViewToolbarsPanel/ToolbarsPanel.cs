using System;
using System.Collections.Generic;
using System.Windows.Forms;

// Parameter manager elements import
using ParametersManager.Valorizations.Attributes;
using ParametersManager.Valorizations;
using ParametersManager.Valorizations.Parameters;
using ParametersManager.Valorizations.Groups;

// Panel caontainer elements import
using GUILibraryInterfaces.FunctionalPanel;
using DD.FM.Architecture;
using ArchitectureLayer.Services;
using GUILibraryInterfaces.Common.PropertyModel;
using System.Collections;
using System.Xml.Schema;
using System.Xml.Xsl;
using System.Xml.Serialization;
using Linker;
using System.Drawing;

namespace DeviceViewToolbarsPanel
{
    /// <summary>
    /// Toolbars Panel implementation.
    /// </summary>
    public class ToolbarsPanel : FunctionalPanel, IToolbarsPanel, IAsynchronousServiceLauncher
    {
        // --------------------
        // Statics members
        // --------------------
        #region Classes Delegates Definition
        
        /// <summary>
        /// Delegate used to update local button data when local variables need to be updated.
        /// </summary>
        /// <param name="property">the property to update.</param>
        /// <param name="newValue">The new value to apply in buttondata.</param>
        public delegate void UpdateButtonDelegate(string property, object newValue);

        /// <summary>
        /// Define how the function execution is done.
        /// </summary>
        /// <param name="functionId">The function id of the FM brick.</param>
        /// <param name="asynchronousServiceLauncher">Flag to inform if the function execution is asynchrone (returns always true).</param>
        public delegate bool ExecuteFunctionId(string functionId, IAsynchronousServiceLauncher asynchronousServiceLauncher);
        #endregion
        #region Statics Properties Identifiers
        /// <summary>
        /// Access key for filename parameter of the xml.
        /// </summary>
        private const string ABSOLUTE_BIN_PATH = "ABSOLUTE_BIN_PATH";
        /// <summary>
        /// Property to notify when new toolbars def. must be added.
        /// </summary>
        private const string ADD_NEW_TOOLBAR = "ADD_NEW_TOOLBAR";

        /// <summary>
        /// Property to notify when toolbars were removed.
        /// </summary>
        private const string REMOVE_TOOLBAR = "REMOVE_TOOLBAR";

        /// <summary>
        /// To inform that a new client was registered.
        /// </summary>
        private const string _REGISTER_CLIENT = "REGISTER_CLIENT";

        /// <summary>
        /// To inform that a new client was unregistered.
        /// </summary>
        private const string _UNREGISTER_CLIENT = "UNREGISTER_CLIENT";
        #endregion
        // --------------------
        // Data Members
        // --------------------
        #region Privates members
        /// <summary>
        /// Absolute path to find button's icon.
        /// </summary>
        private string absoluteBinPath;
        /// <summary>
        /// Functions manager brick instance.
        /// </summary>
        private FunctionsManagerBrick functionsManagerBrick;

        /// <summary>
        /// Datastructure used to access rapidly to each buttons to pass actions or etc.
        /// </summary>
        private GroupOfButtonsData buttonsListOfDevices;

        /// <summary>
        /// The ToolbarList group of the parent.
        /// </summary>
        private IGroup toolbarsListRootGroup;

        /// <summary>
        /// Is the Toolstrip panel is displayed or not.
        /// </summary>
        private bool isDisplayed = false;

        /// <summary>
        /// The toolstrip control instance.
        /// </summary>
        private ToolStrip deviceToolStrip;
        /// <summary>
        /// Intere name for the control (usefull for linkage state).
        /// </summary>
        private string toolStripControlPath;

        /// <summary>
        /// Flag to indicate if the begin drag it is on which control.
        /// </summary>
        private bool toolStripBeginDrag = false;

        /// <summary>
        /// Delegate used to execute an action with the functions manager brick.
        /// </summary>
        private ExecuteFunctionId executeFunctionIdDelegate;

        /// <summary>
        /// Component container.
        /// </summary>
        private System.ComponentModel.IContainer components = null;
        #endregion
        #region Constructor/destructor
        /// <summary>
        /// ToolbarsPanel constructor.
        /// </summary>
        public ToolbarsPanel()
        {
            InitializeComponent();
            // The toolstrip's parent is this panel, added in InitializeComponent. This renames the
            // panel, which changes the path built by GetFullPath. It must follow
            // InitializeComponent because Parent is null before.
            deviceToolStrip.Parent.Name = "TopToolStripPanel";
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
        #endregion

        #region Component Designer generated code

        /// <summary>
        /// Required method for Designer support.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ToolbarsPanel));
            this.deviceToolStrip = new System.Windows.Forms.ToolStrip();
            this.SuspendLayout();
            // 
            // deviceToolStrip
            // 
            this.deviceToolStrip.BackColor = System.Drawing.Color.White;
            resources.ApplyResources(this.deviceToolStrip, "deviceToolStrip");
            this.deviceToolStrip.GripStyle = System.Windows.Forms.ToolStripGripStyle.Hidden;
            this.deviceToolStrip.Name = "deviceToolStrip";
            this.deviceToolStrip.Renderer = new CustomToolStripProfessionalRenderer();
            this.deviceToolStrip.ParentChanged += new System.EventHandler(this.OnToolStripParentChanged);
            this.deviceToolStrip.EndDrag += new System.EventHandler(this.OnToolStripEndDrag);
            this.deviceToolStrip.BeginDrag += new System.EventHandler(this.OnToolStripBeginDrag);
            // 
            // ToolbarsPanel
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.White;
            this.Controls.Add(this.deviceToolStrip);
            this.Name = "ToolbarsPanel";
            this.PSBackColor.AttributeName = "";
            this.PSBackColor.AttributeType = "";
            this.PSBackColor.Operation = default(OperationValue);
            this.PSVisible.AttributeName = "";
            this.PSVisible.AttributeType = "";
            this.PSVisible.Operation = default(OperationValue);
            this.PSWidgetIdentifer.AttributeName = "";
            this.PSWidgetIdentifer.AttributeType = "";
            this.PSWidgetIdentifer.Operation = default(OperationValue);
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion

        /// <summary>
        /// Get the pointer of the toolstrip panel.
        /// </summary>
        /// <returns>The toolstrip panel to host the toolbar.</returns>
        public ToolStrip GetToolStrip()
        {
            return deviceToolStrip;
        }

        /// <summary>
        /// Override to register device tool strip control.
        /// </summary>
        /// <param name="context">String context.</param>
        public override void BuildLayout(string context)
        {
            base.BuildLayout(context);
            // Reset so a repeated BuildLayout does not prepend the names a second time. The result
            // reads from outermost to innermost, for example
            // "Outer#TopToolStripPanel#deviceToolStrip".
            toolStripControlPath = "";
            GetFullPath(ref toolStripControlPath, deviceToolStrip);
            base.Linker.ChangeModelData<string>(deviceToolStrip, toolStripControlPath);

            // Display all buttons of all devices.
            isDisplayed = true;
            // Shows buttons loaded before the layout existed, because SetPropertyValue refreshes
            // the toolbar only while isDisplayed is set.
            UpdateDeviceToolbar(buttonsListOfDevices);
        }

        /// <summary>
        /// Overload to clear specific workplace context.
        /// </summary>
        public override void DestroyLayout()
        {
            // Refreshes once more before isDisplayed is cleared. Later list changes are kept in
            // the data but not shown until the next BuildLayout.
            UpdateDeviceToolbar(buttonsListOfDevices);
            base.DestroyLayout();
            isDisplayed = false;
        }

        /// <summary>
        /// Overload method to register new clients and absolute bin path.
        /// </summary>
        /// <param name="propertyName">The property name.</param>
        /// <param name="propertyValue">The property value.</param>
        public override void ApplyProperty(string propertyName, object propertyValue)
        {
            switch (propertyName)
            {
                // Add the toolbar list object to the process list
                case _REGISTER_CLIENT:
                    // propertyValue must be an object[] whose first element is the id. "Dev1"
                    // gives "Dev1Functions", and a null element gives just "Functions".
                    string comObjectId = ((object[])propertyValue)[0]?.ToString();
                    string functionsModeletId = comObjectId + "Functions";
                    SetPropertyValue(ADD_NEW_TOOLBAR, functionsModeletId);
                    break;
                // Remove the toolbar list object from the process list.
                case _UNREGISTER_CLIENT:
                    string removedComObjectId = ((object[])propertyValue)[0]?.ToString();
                    string removedFunctionsModeletId = removedComObjectId + "Functions";
                    SetPropertyValue(REMOVE_TOOLBAR, removedFunctionsModeletId);
                    break;
                default:
                    // Every other property is handled directly by SetPropertyValue.
                    SetPropertyValue(propertyName, propertyValue);
                    break;
            }
        }
        /// <summary>
        /// Specific properties to register or unregister clients.
        /// </summary>
        /// <param name="propertyName">Property name.</param>
        /// <returns>Is the property supported.</returns>
        public override bool IsPropertySupported(string propertyName)
        {
            // Only the register and unregister keys are reported as supported. SetPropertyValue
            // still handles the others.
            bool isSupported = false;
            switch (propertyName)
            {
                // To register new clients (as FM).
                case _REGISTER_CLIENT:
                // To unregister clients.
                case _UNREGISTER_CLIENT:
                    isSupported = true;
                    break;
            }
            return isSupported;
        }

        /// <summary>
        /// Status of the process list. We have to work
        /// with a process.
        /// </summary>
        /// <param name="propertyName">Property name to update.</param>
        /// <param name="propertyValue">Property value to apply on the property.</param>
        public override void SetPropertyValue(string propertyName, object propertyValue)
        {
            // Throws NullReferenceException on a null value for every property name.
            string newValue = propertyValue.ToString();
            bool isListModified = false;
            switch (propertyName)
            {
                // ------------------------------------------------------------ //
                case ADD_NEW_TOOLBAR:
                case REMOVE_TOOLBAR:

                    if (propertyName == ADD_NEW_TOOLBAR)
                    {
                        isListModified = AddButtonsList(newValue);
                    }
                    else if (propertyName == REMOVE_TOOLBAR)
                    {
                        isListModified = RemoveButtonsList(newValue);
                    }
                    // Both operands are already computed bools, so the non-short-circuit & gives
                    // the same result as &&.
                    if (isDisplayed & isListModified)
                    {
                       UpdateDeviceToolbar(buttonsListOfDevices);
                    }
                    break;
                // ------------------------------------------------------------ //
                case ABSOLUTE_BIN_PATH:
                    // This must arrive before any ADD_NEW_TOOLBAR. AddButtonsList dereferences
                    // functionsManagerBrick, and each button captures absoluteBinPath when it is
                    // created.
                    absoluteBinPath = propertyValue.ToString();
                    IEnumerator<FunctionsManagerBrick> enumer = kernel.ElementsProvider.GetElements<FunctionsManagerBrick>().GetEnumerator();
                    // The MoveNext result is ignored. Only the first FunctionsManagerBrick is
                    // used, and with none, Current is null and the next line throws.
                    enumer.MoveNext();
                    functionsManagerBrick = enumer.Current;
                    executeFunctionIdDelegate = functionsManagerBrick.ExecuteFunctionId;
                    break;
                // ------------------------------------------------------------ //
                case "EXTRADATA_PM_ID":
                    // "P1" gives "P1|MDL#Environment|CFG#DTMToolbar|ATB#toolStripControlPath".
                    string finalToolStripPath = propertyValue + "|MDL#Environment|CFG#DTMToolbar|ATB#toolStripControlPath";
                    
                    base.Linker.RegisterLink(deviceToolStrip, finalToolStripPath);
                    break;
                // ------------------------------------------------------------ //
                case "EDITING_MODE":
                    ChangeEditingMode((bool)propertyValue);
                    break;
                // ------------------------------------------------------------ //
            }
        }

        #region Change Editing Mode functions

        public delegate void ChangeEditingModeHandler(bool state);

        /// <summary>
        /// Toggle editing mode.
        /// Should be thread-safe.
        /// </summary>
        /// <param name="state">Editing mode state.</param>
        private void ChangeEditingMode(bool state)
        {
            if (this.InvokeRequired)
            {
                ChangeEditingModeHandler handler = new ChangeEditingModeHandler(ChangeEditingMode);
                // Invoke blocks the calling thread until the UI thread has applied the state.
                this.Invoke(handler, new object[] { state });
            }
            else
            {
                this.Enabled = state;
            }
        }

        #endregion

        #region Buttons management - Load/Unload

        /// <summary>
        /// Add a new ButtonsList for the specific model and update GroupOfButtonsData with new ToolBar.
        /// </summary>
        /// <param name="modelID">Id of the Model to load ToolbarList group.</param>
        /// <returns>The list has been modified correcly.</returns>
        private bool AddButtonsList(string modelID)
        {
            bool isListModified = false;
            // "Dev1Functions" looks up "MDL#Dev1Functions|GRP#ToolbarList". A missing group
            // returns false and changes nothing.
            IGroup parametersGroup = functionsManagerBrick.parametersManager.GetElement("MDL#" + modelID + "|GRP#ToolbarList") as IGroup;
            if (parametersGroup != null)
            {
                // True whenever the group exists, even if it was already loaded and no buttons are
                // added.
                isListModified = true;
                GroupOfButtonsData newGroupOfButtonsData = FindGroupOfButtonsData(buttonsListOfDevices,parametersGroup);
                if (newGroupOfButtonsData == null)
                {
                    // The first group loaded becomes the root, and every later group becomes a
                    // direct child of it.
                    if (toolbarsListRootGroup == null)
                    {
                        toolbarsListRootGroup = parametersGroup;
                        newGroupOfButtonsData = new GroupOfButtonsData(null, toolbarsListRootGroup);
                        buttonsListOfDevices = newGroupOfButtonsData;
                    }
                    else
                    {
                        newGroupOfButtonsData = new GroupOfButtonsData(buttonsListOfDevices, parametersGroup);
                        // Dictionary.Add throws on a duplicate key, but the lookup above has
                        // already ruled one out.
                        buttonsListOfDevices.SubGroupOfButtonsData.Add(parametersGroup, newGroupOfButtonsData);
                    }
                    foreach (IParameter buttonParameter in parametersGroup.GetParameters())
                    {
                        ButtonData button = new ButtonData(Linker, absoluteBinPath, buttonParameter, ExecuteAction);
                        newGroupOfButtonsData.ListOfButtons.Add(button);
                    }
                }
            }
            return isListModified;
        }

        /// <summary>
        /// Remove a buttond list for specific model and update Groupofbuttonsdata list with the removed ToolBar.
        /// </summary>
        /// <param name="modelID">Id of the model to remove ToolbarList group.</param>
        /// <returns>The list has been sucessfully modified.</returns>
        private bool RemoveButtonsList(string modelID)
        {
            bool isListModified = false;
            IGroup parametersGroup = functionsManagerBrick.parametersManager.GetElement("MDL#" + modelID + "|GRP#ToolbarList") as IGroup;
            if (parametersGroup != null)
            {
                GroupOfButtonsData removedGroupOfButtonsData = FindGroupOfButtonsData(buttonsListOfDevices, parametersGroup);
                if (removedGroupOfButtonsData != null)
                {
                    isListModified = true;
                    // The order matters: mark the group, unlink the buttons, remove and dispose
                    // their controls through UpdateDeviceToolbar, then clear the data.
                    removedGroupOfButtonsData.IsToRemove = true;
                    foreach (ButtonData button in removedGroupOfButtonsData.ListOfButtons)
                    {
                        button.PrepareToRelease();
                    }
                    UpdateDeviceToolbar(removedGroupOfButtonsData);
                    removedGroupOfButtonsData.ListOfButtons.Clear();
                    // The root has no parent, so it stays in buttonsListOfDevices with no buttons.
                    // Its child groups stay attached to it.
                    removedGroupOfButtonsData.ToolbarList = null;
                    if (removedGroupOfButtonsData.ParentOfButtonsData != null)
                    {
                        removedGroupOfButtonsData.ParentOfButtonsData.SubGroupOfButtonsData.Remove(parametersGroup);
                    }
                    
                }
            }
            return isListModified;
        }

        #endregion

        /// <summary>
        /// Recursive function to display the new buttons.
        /// </summary>
        /// <param name="modifiedGroup">The group of buttons to display.</param>
        private void UpdateDeviceToolbar(GroupOfButtonsData modifiedGroup)
        {
            // A null group skips straight to the separator and visibility pass below.
            if (modifiedGroup != null)
            {
                foreach (ButtonData button in modifiedGroup.ListOfButtons)
                {
                    // Add or update control.
                    if (!modifiedGroup.IsToRemove)
                    {
                        // Must run before the Contains checks, because it creates the controls on
                        // the first call.
                        button.UpdateControl();
                        // May be add.
                        if((button.Separator != null) && (!deviceToolStrip.Items.Contains(button.Separator)))
                        {
                            // Items.Add appends, so the separator lands before its button and the
                            // toolbar order follows load order.
                            deviceToolStrip.Items.Add(button.Separator);
                        }
                        // May be add.
                        if(!deviceToolStrip.Items.Contains(button.ButtonControl))
                        {
                            deviceToolStrip.Items.Add(button.ButtonControl);
                        }
                        
                    }
                    else
                    {
                        // Remove all items.
                        if ((button.Separator != null) && (deviceToolStrip.Items.Contains(button.Separator)))
                        {
                            deviceToolStrip.Items.Remove(button.Separator);
                        }
                        if ((button.ButtonControl != null) && (deviceToolStrip.Items.Contains(button.ButtonControl)))
                        {
                            deviceToolStrip.Items.Remove(button.ButtonControl);
                        }
                        // Disposed only after removal from the toolstrip.
                        button.DestroyControl();
                    }

                }
                foreach (KeyValuePair<IGroup, GroupOfButtonsData> subGroupOfButtonsData in modifiedGroup.SubGroupOfButtonsData)
                {
                    // Child groups are visited too, and each one follows its own IsToRemove flag.
                    UpdateDeviceToolbar(subGroupOfButtonsData.Value);
                }
            }
            
            //Loop through all items and hide unwanted separators at the beginning
            foreach (ToolStripItem item in deviceToolStrip.Items)
            {
                // Hides at most one separator, the first visible one, and only when it comes
                // before every visible button. It stays hidden until its button's UpdateControl
                // shows it again.
                if ((item is ToolStripButton) && (item.Visible))
                {
                    break;
                }
                else if (item is ToolStripSeparator && item.Visible)
                {
                    item.Visible = false;
                    break;
                }
            }

            // Toolbar need also to be displayed/undispayed.
            if (deviceToolStrip.Items.Count == 0)
            {
                deviceToolStrip.Visible = false;
            }
            else
            {
                deviceToolStrip.Visible = true;
            }
        }



        /// <summary>
        /// When a property is linked to the panel.
        /// </summary>
        /// <param name="objectId">The object original data.</param>
        /// <param name="newValue">The new value.</param>
        public override void NotificationLinkedDataHasChanged(object objectId, object newValue)
        {
            // Only button property notifications are handled; the others are ignored.
            if(objectId is ButtonPropertyIdentifier)
            {
                // Update button Data, then update button presentation.
                UpdateButtonDelegate updateBtn;
                ButtonPropertyIdentifier buttonPropertyId = (ButtonPropertyIdentifier)objectId;
                updateBtn = buttonPropertyId.ButtonData.UpdateButtonProperty;
                if (this.InvokeRequired)
                {
                    // BeginInvoke queues the update on the UI thread and returns at once.
                    this.BeginInvoke(updateBtn, buttonPropertyId.Property, newValue);
                }
                else
                {
                    buttonPropertyId.ButtonData.UpdateButtonProperty(buttonPropertyId.Property, newValue);
                }
            }
        }

        /// <summary>
        /// PAssing actions execution to functionmanagerbrick.
        /// </summary>
        /// <param name="action">Action to execute.</param>
        private void ExecuteAction(Action action)
        {
            if (action.IsDialog)
            {
                functionsManagerBrick.DisplayComplexDialogBox(action.DialogId);
            }
            else
            {
                // Passes this panel as the asynchronous launcher, whose completion callback below
                // does nothing.
                functionsManagerBrick.ExecuteFunctionId(action.FunctionId, this);
            }
        }

        /// <summary>
        /// This function find a group in the datastructure.
        /// </summary>
        /// <param name="groupOfButtons">The data structure root element which can contain the group.</param>
        /// <param name="modifiedAttachedGroup">The toolbarList of the element to find.</param>
        /// <returns>The group if found, null if not.</returns>
        private GroupOfButtonsData FindGroupOfButtonsData(GroupOfButtonsData groupOfButtons, IGroup modifiedAttachedGroup)
        {
            GroupOfButtonsData foundGroup = null;
            if (groupOfButtons != null)
            {
                // Interface operands compare by reference. The search is depth first and stops at
                // the first match.
                if (groupOfButtons.ToolbarList == modifiedAttachedGroup)
                {
                    foundGroup = groupOfButtons;
                }
                else
                {
                    foreach (KeyValuePair<IGroup, GroupOfButtonsData> subGroup in groupOfButtons.SubGroupOfButtonsData)
                    {
                        foundGroup = FindGroupOfButtonsData(subGroup.Value, modifiedAttachedGroup);
                        if (foundGroup != null)
                        {
                            break;
                        }
                    }
                }
            }
            return foundGroup;
        }

        /// <summary>
        /// This function get the full path of a control in the tree.
        /// </summary>
        /// <param name="path">the container of the path (itialized to null)</param>
        /// <param name="control">The control at the deepest level.</param>
        private void GetFullPath(ref string path, Control control)
        {
            // Stops at the first control with an empty name, leaving it and its ancestors out of
            // the path.
            if (!string.IsNullOrEmpty(control.Name))
            {
                if (string.IsNullOrEmpty(path))
                {
                    path = control.Name;
                }   
                else
                {
                    // Ancestor names are prepended, so "A", "B" and "C" from the toolstrip upward
                    // give "C#B#A".
                    path = control.Name + '#' + path;
                }
                if (control.Parent != null)
                {
                    GetFullPath(ref path, control.Parent);
                }
            }

        }

        #region STTols

        public delegate void UpdateToolStripPanelVisibilityDelegate();

        /// <summary>
        /// Occurs when the parent of the toolstrip changes.
        /// </summary>
        private void OnToolStripParentChanged(object sender, EventArgs e)
        {
            UpdateToolStripPanelVisibilityDelegate delImpl = UpdateToolStripPanelVisibility;
            // Thread-safe
            if (this.InvokeRequired)
            {
                this.Invoke(delImpl);
            }
            else
            {
                delImpl();
            }
        }
        /// <summary>
        /// Occurs when the current drag has started.
        /// Ensures that the panel is visible when dragging
        /// </summary>
        /// <param name="sender">Parent control</param>
        /// <param name="e">event params</param>
        private void OnToolStripBeginDrag(object sender, EventArgs e)
        {
            // Makes sure the panel is visible while the toolstrip is being dragged.
            this.Visible = true;
            toolStripBeginDrag = true;

        }
        /// <summary>
        /// Occurs when the current drag has ended.
        /// </summary>
        /// <param name="sender">Parent control</param>
        /// <param name="e">event params</param>
        private void OnToolStripEndDrag(object sender, EventArgs e)
        {
            toolStripBeginDrag = false;
            UpdateToolStripPanelVisibility();
        }

        private void UpdateToolStripPanelVisibility()
        {
        }
        #endregion

        #region IAsynchronousServiceLauncher Members

        void IAsynchronousServiceLauncher.NotifyAsynchronousServiceExecutionFinished(string serviceId, IServiceOwner owner, object[] result)
        {
        }

        #endregion
    }

    /// <summary>
    /// Custom Toolstrip renderer to draw the control look.
    /// </summary>
    internal class CustomToolStripProfessionalRenderer : ToolStripProfessionalRenderer
    {
        /// <summary>
        /// Hides the default border rendering.
        /// </summary>
        /// <param name="e">Render arguments.</param>
        protected override void OnRenderToolStripBorder(ToolStripRenderEventArgs e)
        {

        }
    }
}
