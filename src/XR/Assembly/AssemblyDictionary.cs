using System.Collections.Generic;
using XR.CADModel;

namespace XR.Assembly
{
    /// <summary>
    /// The components of the loaded model by instance name, as the loader builds them.
    /// </summary>
    public class AssemblyDictionary
    {
        private readonly Dictionary<string, MeshNodeViewModel> _components = new Dictionary<string, MeshNodeViewModel>();

        public static AssemblyDictionary Instance { get; } = new AssemblyDictionary();

        public IReadOnlyDictionary<string, MeshNodeViewModel> Components => _components;

        public void Add(MeshNodeViewModel component) => _components[component.InstanceName] = component;

        public void Clear() => _components.Clear();
    }
}
