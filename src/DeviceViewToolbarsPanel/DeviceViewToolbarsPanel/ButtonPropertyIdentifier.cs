namespace DeviceViewToolbarsPanel
{
    /// <summary>
    /// Identifier of a linked property of a button created in a toolstrip.
    /// </summary>
    public struct ButtonPropertyIdentifier
    {
        /// <summary>
        /// Link key given to the linker. Identifiers with equal button and property compare equal
        /// by default struct equality.
        /// </summary>
        private ButtonData buttonData;
        private string property;
        public ButtonPropertyIdentifier(ButtonData buttonDataInfo, string propertyName)
        {
            buttonData = buttonDataInfo;
            property = propertyName;
        }
        public ButtonData ButtonData { get { return buttonData; } }
        public string Property { get { return property; } }
    }
}
