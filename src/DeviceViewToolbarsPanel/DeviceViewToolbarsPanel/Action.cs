using System;

namespace DeviceViewToolbarsPanel
{
    /// <summary>
    /// Data structure only dedicated to the the action execution.
    /// </summary>
    public class Action
    {
        /// <summary>
        /// The type of the action execution
        /// (DialogBox or FunctionId).
        /// </summary>
        private bool isDialogBox;

        /// <summary>
        /// The fuction Id to call.
        /// </summary>
        private string functionId;

        /// <summary>
        /// The dialog Id to popup
        /// </summary>
        private string dialogId;

        /// <summary>
        /// Constructor of the class.
        /// </summary>
        /// <param name="isDialogFunction">Is dialog Box shown or function to call.</param>
        /// <param name="functionIdentifier">The fuction Id to call.</param>
        /// <param name="dialogIdentifier">The dialog Id to popup</param>
        public Action(bool isDialogFunction, string functionIdentifier, string dialogIdentifier)
        {
            // ButtonData fills only the identifier that matches the flag and passes an empty
            // string for the other, so IsDialog decides which one is meaningful.
            isDialogBox = isDialogFunction;
            functionId = functionIdentifier;
            dialogId = dialogIdentifier;
        }

        /// <summary>
        /// Returns if the action is to display a dialog Box.
        /// </summary>
        public bool IsDialog
        {
            get { return isDialogBox; }
        }
        /// <summary>
        /// Returns the functionId of the action.
        /// </summary>
        public string FunctionId
        {
            // An empty string when IsDialog is true, as built by ButtonData.RetrieveActionData.
            get { return functionId; }
        }
        /// <summary>
        /// Returns the dialogId of the action.
        /// </summary>
        public string DialogId
        {
            // An empty string when IsDialog is false.
            get { return dialogId; }
        }
    }
}
