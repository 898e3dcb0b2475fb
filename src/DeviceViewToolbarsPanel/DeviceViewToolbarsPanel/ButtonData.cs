using System;
using System.Windows.Forms;
using System.Xml.Schema;
using System.Xml;
using System.Xml.Xsl;
using System.Xml.Serialization;
using System.Text;

using ParametersManager.Valorizations.Attributes;
using System.IO;
using ParametersManager.Valorizations;
using Linker;
using ParametersManager.Valorizations.Groups;
using ParametersManager.Valorizations.Parameters;
using System.Drawing;

// --------------------------------------------------- //

namespace DeviceViewToolbarsPanel
{
    // --------------------------------------------------- //
    
    /// <summary>
    /// This strucutre defines all properties which can be manage in a button parameter.
    /// </summary>
    public class ButtonData
    {
        // --------------------------------------------------- //
        // PRIVATE delegate prototypes for Actions
        // --------------------------------------------------- //

        /// <summary>
        /// Delegate used to giver execution order to the action manager.
        /// </summary>
        /// <param name="buttonData">Data used to execute an action.</param>
        public delegate void ExecuteActionDelegate(Action buttonData);

        /// <summary>
        /// Structure of the buttonControl element.
        /// </summary>
        private struct ButtonProperties
        {
            /// <summary>
            /// Buttoncontrol type (switch or push). 
            /// </summary>
            public bool isToggle;

            /// <summary>
            /// Is there a separator before this control.
            /// </summary>
            public bool hasSeparator;
            
            /// <summary>
            /// ButtonControl image.
            /// </summary>
            public string iconPath;

            /// <summary>
            /// Is the buttonControl enabled.
            /// </summary>
            public bool state;

            /// <summary>
            /// Is the buttonControl is visible or is hided.
            /// </summary>
            public bool visible;
            
            /// <summary>
            /// Text to display when the mouse if over the button
            /// </summary>
            public string tooltip;

            /// <summary>
            /// Specified flag to check a switch buttonControl
            /// </summary>
            public bool checkedState;
        }

        // --------------------------------------------------- //
        // Public access for ButtonData instances
        // --------------------------------------------------- //
        /// <summary>
        /// access to button control property (in toolbar).
        /// </summary>
        public ToolStripButton ButtonControl { get { return buttonControl; } }
        /// <summary>
        /// access to the separator control property (which can be in the toolbar).
        /// </summary>
        public ToolStripSeparator Separator { get { return separator; } }
        /// <summary>
        /// Access to action data for a standard button.
        /// </summary>
        public Action OnClickActionData { get { return onClickActionData; } }
        /// <summary>
        /// Access to action data when a toggle button is pushed down.
        /// </summary>
        public Action OnPushDownActionData { get { return onPushDownActionData; } }
        /// <summary>
        /// Access to action data when a toggle button is pushed up.
        /// </summary>
        public Action OnPushUpActionData { get { return onPushUpActionData; } }

        // --------------------------------------------------- //
        // Static members
        // --------------------------------------------------- //

        /// <summary>
        /// Key in the xml document, corresponding to the Toggle ButtonControl (children of Button element).
        /// </summary>
        private const string TOGGLE_BUTTON_TYPE = "ToggleButtonType";

        /// <summary>
        /// String identifer used for the key "isToggle".
        /// </summary>
        private const string IS_TOGGLE = "isToggle";
        /// <summary>
        /// String identifer used for the key "hasSeparator".
        /// </summary>
        private const string HAS_SEPARATOR = "hasSeparator";

        /// <summary>
        /// String identifer used for the key "iconPath".
        /// </summary>
        private const string ICON_PATH = "iconPath";

        /// <summary>
        /// String identifer used for the key "state".
        /// </summary>
        private const string STATE = "state";

        /// <summary>
        /// String identifer used for the key "tooltip".
        /// </summary>
        private const string TOOLTIP = "tooltip";

        /// <summary>
        /// String identifer used for the key "hidden".
        /// </summary>
        private const string HIDDEN = "hidden";

        /// <summary>
        /// String identifer used for the key "checked".
        /// </summary>
        private const string CHECKED = "checked";

        /// <summary>
        /// String identifer used for the sub xml element "actionOnClick".
        /// </summary>
        private const string ACTION_ON_CLICK = "actionOnClick";

        /// <summary>
        /// String identifer used for the sub xml element "actionOnPushDown".
        /// </summary>
        private const string ACTION_ON_PUSH_DOWN = "actionOnPushDown";

        /// <summary>
        /// String identifer used for the sub xml element "actionOnPushUp".
        /// </summary>
        private const string ACTION_ON_PUSH_UP = "actionOnPushUp";

        /// <summary>
        /// String identifer used for the key "functionId" in actionOn* tag.
        /// </summary>
        private const string FUNCTION_ID = "functionId";

        /// <summary>
        /// String identifer used for the key "dialogBoxId" in actionOn* tag.
        /// </summary>
        private const string DIALOG_ID = "dialogBoxId";

        /// <summary>
        /// String identifer used for the key "isDialogBox" in actionOn* tag
        /// </summary>
        private const string IS_DIALOGBOX = "isDialogBox";

        /// <summary>
        /// ABSOLUTE PATH PM TAG
        /// </summary>
        private const string ABSOLUTE_PATH_PM_TAG = "{AbsoluteRootPath}";

        // --------------------------------------------------- //
        // private members
        // --------------------------------------------------- //

        /// <summary>
        /// Datalinker interface.
        /// </summary>
        private Linker.ILinker datalinker;

        /// <summary>
        /// Button insde toolstrip object.
        /// </summary>
        private ToolStripButton buttonControl;

        /// <summary>
        /// Possible separator control before the button.
        /// </summary>
        private ToolStripSeparator separator;

        /// <summary>
        /// ButtonProperties structure.
        /// </summary>
        private ButtonProperties buttonProperties;

        /// <summary>
        /// Informs if the ButtonControl was already created or not.
        /// </summary>
        private bool isAlreadyCreated;

        /// <summary>
        /// String to join the controls path with the PM Id.
        /// </summary>
        private string globalButtonPath;

        /// <summary>
        /// Absolute binary path.
        /// </summary>
        private string absoluteBinPath;

        /// <summary>
        /// Delegate to execute an action in an external service.
        /// </summary>
        private ExecuteActionDelegate executeActionDelegate;

        /// <summary>
        /// ActionData when click is done.
        /// </summary>
        private Action onClickActionData;

        /// <summary>
        /// ActionData when a toggle button is pushed down.
        /// </summary>
        private Action onPushDownActionData;

        /// <summary>
        /// ActionData when a toggle button is pushed up.
        /// </summary>
        private Action onPushUpActionData;

        /// <summary>
        /// Is control is able to be created (the property "evaluate" is sufficient)
        /// </summary>
        private bool isControlCanBeCreated;

        // --------------------------------------------------- //
        // Functions defintion
        // --------------------------------------------------- //
        /// <summary>
        /// This function initialize the data of the two controls.
        /// </summary>
        /// <param name="linker">The datalinker interface.</param>
        /// <param name="absoluteBinaryPath">The absolute path in this machine.</param>
        /// <param name="buttonParameter">The parameter where all data are defined.</param>
        /// <param name="actionsExecutor">The delegate which will be called to excute action in an external service.</param>
        public ButtonData(Linker.ILinker linker, string absoluteBinaryPath, IParameter buttonParameter,
                                ExecuteActionDelegate actionsExecutor)
        {
            datalinker = linker;
            absoluteBinPath = absoluteBinaryPath;
            executeActionDelegate = actionsExecutor;
            buttonProperties = new ButtonProperties();
            // Prefix for every linked property path. PMId "P" and Path "X" give "P|X|", and
            // InitializeTheProperty appends "ATB#" plus the key, for example "P|X|ATB#iconPath".
            globalButtonPath = buttonParameter.PMId + '|' + buttonParameter.Path + '|';

            // By default the controls will be created if not, NotificationLinkedDataHasChanged will pass all properties to false
            // and UpdateControl will not create control, and all properties will be updated with the CHANGED NOTIFICATION
            // when the links will be ready
            buttonProperties.hasSeparator = buttonParameter.GetAttribute(HAS_SEPARATOR).AsBoolean();
            // hasSeparator is read once and never linked, so it cannot change later. The linked
            // values arrive through UpdateButtonProperty. Until then iconPath and tooltip are null
            // and state and visible are false, so a control built early is disabled and hidden.
            InitializeTheProperty(ICON_PATH);
            InitializeTheProperty(STATE);
            InitializeTheProperty(TOOLTIP);
            InitializeTheProperty(HIDDEN);

            // Actions management
            if(buttonParameter.TemplateId != TOGGLE_BUTTON_TYPE)
            {
                IExtendedAttribute action = buttonParameter.GetAttribute(ACTION_ON_CLICK);
                onClickActionData = RetrieveActionData(action);
            }
            else
            {
                buttonProperties.isToggle = true;
                // CHECKED is linked only for toggles, and PrepareToRelease unlinks it under the
                // same condition.
                InitializeTheProperty(CHECKED);
                IExtendedAttribute actionOnPushdown = buttonParameter.GetAttribute(ACTION_ON_PUSH_DOWN);
                onPushDownActionData = RetrieveActionData(actionOnPushdown);

                IExtendedAttribute actionOnPushup = buttonParameter.GetAttribute(ACTION_ON_PUSH_UP);
                onPushUpActionData = RetrieveActionData(actionOnPushup);
            }

            // Nothing shown resets this flag, so UpdateControl may build the control again after
            // DestroyControl has cleared it.
            isControlCanBeCreated = true;
        }

        /// <summary>
        /// This function update the control with the ButtonProperty values.
        /// It will create the control which was not yet created.
        /// </summary>
        public void UpdateControl()
        {
            // The controls are created once, on the first call, even when no linked value has
            // arrived yet.
            if (isControlCanBeCreated && buttonControl == null)
            {
                buttonControl = new ToolStripButton();
                // Detached again in PrepareToRelease, but only when isAlreadyCreated is set.
                buttonControl.Click += OnButtonControlClick;
                buttonControl.DisplayStyle = ToolStripItemDisplayStyle.Image;
                if (buttonProperties.isToggle)
                {
                    // With CheckOnClick the button flips Checked before Click is raised, so
                    // OnButtonControlClick sees the new state.
                    buttonControl.CheckOnClick = true;
                }
                if (buttonProperties.hasSeparator)
                {
                    // The separator exists only when hasSeparator is set. Every later use of it is
                    // guarded by the same flag.
                    separator = new ToolStripSeparator();
                }
            }
            // Update only if the toolBar was already notified, otherwise exception are thrown.
            if (buttonControl != null)
            {
                // Null when the file is missing or is not a readable image, so the button then
                // shows no image.
                buttonControl.Image = ImageFromFile(buttonProperties.iconPath);
                buttonControl.Enabled = buttonProperties.state;
                buttonControl.ToolTipText = buttonProperties.tooltip;
                buttonControl.Visible = buttonProperties.visible;
                if (buttonProperties.hasSeparator)
                {
                    // The separator follows the button's visibility, so a hidden button leaves no
                    // stray separator behind it.
                    separator.Visible = buttonProperties.visible;
                }
                if (buttonProperties.isToggle)
                {
                    buttonControl.Checked = buttonProperties.checkedState;
                }
                // Tells PrepareToRelease that buttonControl exists before it detaches the click
                // handler.
                isAlreadyCreated = true;
            }
        }

        /// <summary>
        /// this function release properties to local buttondata.
        /// Usefull to destroy devices.
        /// </summary>
        public void PrepareToRelease()
        {
            // Unlinks the same keys registered in the constructor. A fresh identifier with the
            // same button and property equals the registered one by struct field equality.
            UnLinkTheProperty(ICON_PATH);
            UnLinkTheProperty(STATE);
            UnLinkTheProperty(TOOLTIP);
            UnLinkTheProperty(HIDDEN);
            if (buttonProperties.isToggle)
            {
                UnLinkTheProperty(CHECKED);
            }
            // With the delegate cleared, later clicks do nothing, because OnButtonControlClick
            // checks for null.
            executeActionDelegate = null;
            if(isAlreadyCreated)
            {
                buttonControl.Click -= OnButtonControlClick;
                // Only hidden here. Removal from the toolstrip and disposal are done by
                // ToolbarsPanel.UpdateDeviceToolbar and DestroyControl.
                buttonControl.Visible = false;
                if (buttonProperties.hasSeparator)
                {
                    separator.Visible = false;
                }
            }
        }
        /// <summary>
        /// Disposes the button and clears both references. Callers remove the items from the
        /// toolstrip first.
        /// </summary>
        public void DestroyControl()
        {
            if (buttonControl != null)
            {
                buttonControl.Dispose();
                buttonControl = null;
            }
            if (separator != null)
            {
                separator = null;
            }
            
        }

        /// <summary>
        /// Callback when a click is done on the control.
        /// </summary>
        /// <param name="sender">Control sender (can be a buttondata.ButtonControl)</param>
        /// <param name="e">Event arguments.</param>
        private void OnButtonControlClick(object sender, EventArgs e)
        {
            ToolStripButton senderButton = (ToolStripButton)sender;
            if (executeActionDelegate != null)
            {
                if(buttonProperties.isToggle)
                {
                    // Keeps checkedState in step with the user's click. Otherwise the next
                    // UpdateControl would set Checked back to the old linked value.
                    buttonProperties.checkedState = senderButton.Checked;
                    if (senderButton.Checked)
                    {
                        executeActionDelegate(onPushDownActionData);
                    }
                    else
                    {
                        executeActionDelegate(onPushUpActionData);
                    }
                }
                else
                {
                    executeActionDelegate(onClickActionData);
                }
            }
        }

        /// <summary>
        /// This function initialize the link of a property.
        /// </summary>
        /// <param name="property">the property id to initialize</param>
        private void InitializeTheProperty(string property)
        {
            ButtonPropertyIdentifier identifier = new ButtonPropertyIdentifier(this, property);
            // Registers this button and property as the link key, for example "P|X|ATB#state" for
            // STATE.
            datalinker.RegisterLink(identifier,globalButtonPath + "ATB#" + property);
        }

        /// <summary>
        /// This functions unlink a property.
        /// </summary>
        /// <param name="property">the property id to uninitialize.</param>
        private void UnLinkTheProperty(string property)
        {
            ButtonPropertyIdentifier identifier = new ButtonPropertyIdentifier(this, property);
            datalinker.UnRegisterLink(identifier);
        }

        /// <summary>
        /// Retrieve ActionData frm the xml attribute
        /// </summary>
        /// <param name="action">The xml extended attribute describing the action</param>
        /// <returns>The action data.</returns>
        private Action RetrieveActionData(IExtendedAttribute action)
        {
            // Only the identifier matching the flag is read and the other stays "". This way
            // WriteActionDescription always receives two strings.
            bool isDialogFunction = action.GetProperty(IS_DIALOGBOX).AsBoolean();
            string fId = "";
            string dialogId = "";
            if (isDialogFunction)
            {
                dialogId = action.GetProperty(DIALOG_ID).AsString();
            }
            else
            {
                fId = action.GetProperty(FUNCTION_ID).AsString();
            }
            return new Action(isDialogFunction, fId, dialogId);
        }

        /// <summary>
        /// User to change a property of the button control.
        /// </summary>
        /// <param name="propertyName">The property name to change.</param>
        /// <param name="newValue">The value to applied to the property.</param>
        public void UpdateButtonProperty(string propertyName, object newValue)
        {
            // Unknown property names change nothing but still refresh the control.
            switch (propertyName)
            {
                // ------------------------------------ //
                case ICON_PATH:
                    // The linked value is taken as relative to the binary path. Path.Combine
                    // returns the second part unchanged when it is already rooted.
                    buttonProperties.iconPath = Path.Combine(absoluteBinPath, newValue.ToString());
                    break;
                // ------------------------------------ //
                case STATE:
                    // The linked value must be a boxed bool; any other type throws
                    // InvalidCastException.
                    buttonProperties.state = (bool)newValue;
                    break;
                // ------------------------------------ //
                case TOOLTIP:
                    buttonProperties.tooltip=newValue.ToString();
                    break;
                // ------------------------------------ //
                case HIDDEN:
                    // The linked key is "hidden", stored inverted as visible.
                    buttonProperties.visible = !(bool)newValue;
                    break;
                // ------------------------------------ //
                case CHECKED:
                    buttonProperties.checkedState = (bool)newValue;
                    break;
                // ------------------------------------ //
            }
            // Every property change refreshes the whole control, and the first call creates it.
            UpdateControl();
        }
        /// <summary>
        /// Write the xml descritpion for this button.
        /// </summary>
        /// <param name="xmlWriter">Xml writer object.</param>
        public void WriteButtonDescription(XmlWriter xmlWriter)
        {
            // The element names differ from the template id. The bool values are written as "True"
            // or "False".
            if (!buttonProperties.isToggle)
            {
                xmlWriter.WriteStartElement("StandardButton");
            }
            else
            {
                xmlWriter.WriteStartElement("ToggleButton");
            }
            xmlWriter.WriteAttributeString(HAS_SEPARATOR, buttonProperties.hasSeparator.ToString());
            // Writes the combined absolute path, not the relative value that was linked.
            xmlWriter.WriteAttributeString(ICON_PATH, buttonProperties.iconPath);
            xmlWriter.WriteAttributeString(STATE, buttonProperties.state.ToString());
            xmlWriter.WriteAttributeString(TOOLTIP, buttonProperties.tooltip);
            // Inverted back so the attribute keeps the "hidden" meaning.
            xmlWriter.WriteAttributeString(HIDDEN, (!buttonProperties.visible).ToString());
            if (buttonProperties.isToggle)
            {
                xmlWriter.WriteAttributeString(CHECKED, buttonProperties.checkedState.ToString());
                // Only the action fields of this button's kind are non-null, and
                // WriteActionDescription dereferences the action.
                WriteActionDescription(xmlWriter,ACTION_ON_PUSH_DOWN,onPushDownActionData);
                WriteActionDescription(xmlWriter,ACTION_ON_PUSH_UP, onPushUpActionData);
            }
            else
            {
                WriteActionDescription(xmlWriter, ACTION_ON_CLICK, onClickActionData);
            }
            xmlWriter.WriteEndElement();
        }

        /// <summary>
        /// Write the description of an action for a button.
        /// </summary>
        /// <param name="xmlWriter">The xml writer.</param>
        /// <param name="actionName">The action name name</param>
        /// <param name="action">The data of the action</param>
        private static void WriteActionDescription(XmlWriter xmlWriter, string actionName, Action action)
        {
            xmlWriter.WriteStartElement(actionName);
            xmlWriter.WriteAttributeString(IS_DIALOGBOX, action.IsDialog.ToString());
            xmlWriter.WriteAttributeString(FUNCTION_ID, action.FunctionId);
            xmlWriter.WriteAttributeString(DIALOG_ID, action.DialogId);
            xmlWriter.WriteEndElement();
        }

        /// <summary>
        /// Encoding a file to a image.
        /// </summary>
        /// <param name="filename">Absolute path to a file</param>
        /// <returns>Image file.</returns>
        private Image ImageFromFile(string filename)
        {
            Image image = null;
            if (System.IO.File.Exists(filename))
            {
                try
                {
                    // Image.FromFile throws OutOfMemoryException for a file that is not a valid
                    // image. It is swallowed so a bad icon leaves the button without an image;
                    // other exceptions propagate.
                    image = Image.FromFile(filename);
                }
                catch (OutOfMemoryException)
                {
                }
            }
            return image;
        }
    }
}
