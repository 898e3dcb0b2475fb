// Stand-in for the host framework's kernel and services (ArchitectureLayer), which can't be had:
// the kernel holds the host's elements (parameters manager, functions manager) for its panels.
using System.Collections.Generic;
using System.Linq;

namespace ArchitectureLayer
{
    public class Kernel
    {
        public ElementsProvider ElementsProvider { get; } = new ElementsProvider();
    }

    public class ElementsProvider
    {
        private readonly List<object> elements = new List<object>();

        public void Add(object element)
        {
            elements.Add(element);
        }

        public IEnumerable<T> GetElements<T>()
        {
            return elements.OfType<T>();
        }
    }
}

namespace ArchitectureLayer.Services
{
    public interface IServiceOwner { }

    public interface IAsynchronousServiceLauncher
    {
        void NotifyAsynchronousServiceExecutionFinished(string serviceId, IServiceOwner owner, object[] result);
    }
}
