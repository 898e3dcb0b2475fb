// Stand-in for the host framework's panel base class (GUILibraryInterfaces), which can't be had:
// the virtuals a functional panel overrides, its kernel and its linker.
using System.Windows.Forms;
using ArchitectureLayer;
using GUILibraryInterfaces.Common.PropertyModel;

namespace GUILibraryInterfaces.FunctionalPanel
{
    public class FunctionalPanel : UserControl
    {
        protected Kernel kernel;

        public Linker.ILinker Linker { get; private set; }

        public PropertySetting PSBackColor { get; } = new PropertySetting();
        public PropertySetting PSVisible { get; } = new PropertySetting();
        public PropertySetting PSWidgetIdentifer { get; } = new PropertySetting();

        /// <summary>
        /// The host hands the panel its kernel, and a linker that reports to this panel.
        /// </summary>
        public void SetKernel(Kernel hostKernel)
        {
            kernel = hostKernel;
            Linker = new Linker.DataLinker(hostKernel, this);
        }

        public virtual void BuildLayout(string context) { }
        public virtual void DestroyLayout() { }
        public virtual void ApplyProperty(string propertyName, object propertyValue) { }
        public virtual bool IsPropertySupported(string propertyName) { return false; }
        public virtual void SetPropertyValue(string propertyName, object propertyValue) { }
        public virtual void NotificationLinkedDataHasChanged(object objectId, object newValue) { }
    }
}

namespace GUILibraryInterfaces.Common.PropertyModel
{
    public enum OperationValue { None }

    /// <summary>
    /// A panel property bound to a model attribute; the stand-in only keeps what the designer sets.
    /// </summary>
    public class PropertySetting
    {
        public string AttributeName { get; set; }
        public string AttributeType { get; set; }
        public OperationValue Operation { get; set; }
    }
}
