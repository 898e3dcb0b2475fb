// Stand-in for the host framework's data linker (Linker), which can't be had: it links an object id to a
// parameters manager attribute, "<parameters manager id>|<element path>|ATB#<attribute>", and reports
// the attribute's value to the panel at once and at each change.
using System;
using System.Collections.Generic;
using ArchitectureLayer;
using GUILibraryInterfaces.FunctionalPanel;
using ParametersManager;
using ParametersManager.Valorizations.Attributes;

namespace Linker
{
    public interface ILinker
    {
        void RegisterLink(object objectId, string path);
        void UnRegisterLink(object objectId);
        void ChangeModelData<T>(object objectId, T value);
    }

    public class DataLinker : ILinker
    {
        private readonly Kernel kernel;
        private readonly FunctionalPanel panel;
        private readonly Dictionary<object, ExtendedAttribute> links = new Dictionary<object, ExtendedAttribute>();

        public DataLinker(Kernel hostKernel, FunctionalPanel notifiedPanel)
        {
            kernel = hostKernel;
            panel = notifiedPanel;
        }

        public void RegisterLink(object objectId, string path)
        {
            string[] pmIdAndPath = path.Split(new[] { '|' }, 2);
            ExtendedAttribute attribute = null;
            foreach (ParametersManagerBrick parametersManager in kernel.ElementsProvider.GetElements<ParametersManagerBrick>())
            {
                if (parametersManager.Id == pmIdAndPath[0] && pmIdAndPath.Length == 2)
                {
                    attribute = parametersManager.GetElement(pmIdAndPath[1]) as ExtendedAttribute;
                }
            }
            if (attribute != null)
            {
                links[objectId] = attribute;
                attribute.Changed -= OnAttributeChanged;
                attribute.Changed += OnAttributeChanged;
                panel.NotificationLinkedDataHasChanged(objectId, attribute.Value);
            }
        }

        public void UnRegisterLink(object objectId)
        {
            links.Remove(objectId);
        }

        public void ChangeModelData<T>(object objectId, T value)
        {
            ExtendedAttribute attribute;
            if (links.TryGetValue(objectId, out attribute))
            {
                attribute.SetValue(value);
            }
        }

        private void OnAttributeChanged(object sender, EventArgs e)
        {
            foreach (KeyValuePair<object, ExtendedAttribute> link in new List<KeyValuePair<object, ExtendedAttribute>>(links))
            {
                if (link.Value == sender)
                {
                    panel.NotificationLinkedDataHasChanged(link.Key, link.Value.Value);
                }
            }
        }
    }
}
