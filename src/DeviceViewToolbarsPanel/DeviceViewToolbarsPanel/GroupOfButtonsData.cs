using System.Collections.Generic;

using ParametersManager.Valorizations;
using ParametersManager.Valorizations.Attributes;
using ParametersManager.Valorizations.Parameters;
using ParametersManager.Valorizations.Groups;

namespace DeviceViewToolbarsPanel
{
    /// <summary>
    /// Data structure which allow easy access to each buttons informations, to do actions.
    /// </summary>
    public class GroupOfButtonsData
    {
        /// <summary>
        /// Informations about the parent (in case of sub device containing a toolbar.
        /// </summary>
        private GroupOfButtonsData parentOfButtonsData;
        /// <summary>
        /// ToolbarList is the group atached to this model.
        /// </summary>
        private IGroup toolbarList;
        
        /// <summary>
        /// List of Buttons
        /// </summary>
        private readonly List<ButtonData> listOfButtons;

        /// <summary>
        /// Pool of pair groups and information about buttons.
        /// </summary>
        private readonly Dictionary<IGroup, GroupOfButtonsData> subGroupOfButtonsData;

        /// <summary>
        /// does the group has been remove (or will the be remove).
        /// </summary>
        private bool isToRemove;

        /// <summary>
        /// parentGroupOfButtonsData is null for the root. AddButtonsList attaches every later group
        /// directly under the root.
        /// </summary>
        public GroupOfButtonsData(GroupOfButtonsData parentGroupOfButtonsData, IGroup groupToAttach)
        {
            parentOfButtonsData = parentGroupOfButtonsData;
            toolbarList = groupToAttach;
            listOfButtons = new List<ButtonData>();
            // Keyed by the child's group, the same key RemoveButtonsList uses to detach it from
            // the parent.
            subGroupOfButtonsData = new Dictionary<IGroup, GroupOfButtonsData>();
        }

        /// <summary>
        /// Access to the list of buttons of this specific model.
        /// </summary>
        public List<ButtonData> ListOfButtons { get { return listOfButtons; } }

        /// <summary>
        /// Access to the data of buttons for each sub ToolbarList.
        /// </summary>
        public Dictionary<IGroup, GroupOfButtonsData> SubGroupOfButtonsData { get { return subGroupOfButtonsData; } }

        /// <summary>
        /// Access to the parameter group for this Device and its sub device.
        /// </summary>
        public IGroup ToolbarList
        {
            get { return toolbarList; }
            // Set to null after removal so FindGroupOfButtonsData no longer matches this entry.
            set { toolbarList = value; }
        }

        /// <summary>
        /// Access to the parent of this object instance.
        /// </summary>
        public GroupOfButtonsData ParentOfButtonsData { get { return parentOfButtonsData; } }

        /// <summary>
        /// Access to the state of this object instance.
        /// </summary>
        public bool IsToRemove
        {
            get { return isToRemove; }
            // When set, UpdateDeviceToolbar removes and destroys this group's buttons instead of
            // adding them. Nothing shown resets it.
            set { isToRemove = value; }
        }
    }
}
