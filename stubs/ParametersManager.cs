// Stand-in for the host framework's parameters manager (ParametersManager), which can't be had.
// It loads its elements from an XML file of models (MDL), groups (GRP), configs (CFG), parameters
// (PRM, with a template id) and attributes (ATB, typed Boolean or String; other XML attributes of an
// ATB are its named properties), and finds each one by its path, such as MDL#X|GRP#ToolbarList.
using System;
using System.Collections.Generic;
using System.Xml.Linq;
using ParametersManager.Valorizations.Attributes;
using ParametersManager.Valorizations.Groups;
using ParametersManager.Valorizations.Parameters;

namespace ParametersManager
{
    public class ParametersManagerBrick
    {
        private readonly Dictionary<string, object> elements = new Dictionary<string, object>();

        public ParametersManagerBrick(string xmlFile)
        {
            XElement root = XElement.Load(xmlFile);
            Id = (string)root.Attribute("id");
            Load(root, null);
        }

        public string Id { get; private set; }

        /// <summary>
        /// The element at a path, or null where there is none.
        /// </summary>
        public object GetElement(string path)
        {
            object element;
            elements.TryGetValue(path, out element);
            return element;
        }

        private void Load(XElement parent, string parentPath)
        {
            foreach (XElement child in parent.Elements())
            {
                string path = (parentPath == null ? "" : parentPath + "|") + child.Name.LocalName + "#" + (string)child.Attribute("id");
                switch (child.Name.LocalName)
                {
                    case "GRP":
                        elements[path] = new Group();
                        break;
                    case "PRM":
                        Parameter parameter = new Parameter(this, path, (string)child.Attribute("template"));
                        elements[path] = parameter;
                        (GetElement(parentPath) as Group)?.Parameters.Add(parameter);
                        break;
                    case "ATB":
                        elements[path] = new ExtendedAttribute(child);
                        break;
                }
                Load(child, path);
            }
        }
    }
}

namespace ParametersManager.Valorizations.Groups
{
    public interface IGroup
    {
        IEnumerable<IParameter> GetParameters();
    }

    public class Group : IGroup
    {
        public readonly List<IParameter> Parameters = new List<IParameter>();

        public IEnumerable<IParameter> GetParameters()
        {
            return Parameters;
        }
    }
}

namespace ParametersManager.Valorizations.Parameters
{
    public interface IParameter
    {
        string PMId { get; }
        string Path { get; }
        string TemplateId { get; }
        IExtendedAttribute GetAttribute(string name);
    }

    public class Parameter : IParameter
    {
        private readonly ParametersManagerBrick parametersManager;

        public Parameter(ParametersManagerBrick manager, string path, string templateId)
        {
            parametersManager = manager;
            Path = path;
            TemplateId = templateId;
        }

        public string PMId { get { return parametersManager.Id; } }
        public string Path { get; private set; }
        public string TemplateId { get; private set; }

        public IExtendedAttribute GetAttribute(string name)
        {
            return parametersManager.GetElement(Path + "|ATB#" + name) as IExtendedAttribute;
        }
    }
}

namespace ParametersManager.Valorizations.Attributes
{
    public interface IAttribute
    {
        bool AsBoolean();
        string AsString();
    }

    public interface IExtendedAttribute : IAttribute
    {
        IAttribute GetProperty(string name);
    }

    public class ExtendedAttribute : IExtendedAttribute
    {
        private readonly string type;
        private string value;
        private readonly Dictionary<string, ExtendedAttribute> properties = new Dictionary<string, ExtendedAttribute>();

        public ExtendedAttribute(XElement xml)
        {
            type = (string)xml.Attribute("type");
            value = (string)xml.Attribute("value");
            foreach (XAttribute property in xml.Attributes())
            {
                properties[property.Name.LocalName] = new ExtendedAttribute(property.Value);
            }
        }

        private ExtendedAttribute(string propertyValue)
        {
            value = propertyValue;
        }

        /// <summary>
        /// Raised when the value is set.
        /// </summary>
        public event EventHandler Changed;

        /// <summary>
        /// The value as its type: bool for a Boolean attribute, else string.
        /// </summary>
        public object Value
        {
            get { return type == "Boolean" ? (object)AsBoolean() : value; }
        }

        public void SetValue(object newValue)
        {
            value = newValue.ToString();
            Changed?.Invoke(this, EventArgs.Empty);
        }

        public bool AsBoolean()
        {
            return bool.Parse(value);
        }

        public string AsString()
        {
            return value;
        }

        public IAttribute GetProperty(string name)
        {
            ExtendedAttribute property;
            properties.TryGetValue(name, out property);
            return property;
        }
    }
}
