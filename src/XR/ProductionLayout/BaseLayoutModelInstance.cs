using UnityEngine;
using XR.External;

namespace XR.ProductionLayout
{
    /// <summary>
    /// base layout model instance. used as a base to transform assemblies,
    /// salvage models and loaded models (load assemblies)
    /// </summary>
    public abstract class BaseLayoutModelInstance : MonoBehaviour
    {
        /// <summary>
        /// Resolved lazily from the nearest ancestor instance when not set directly.
        /// </summary>
        private CADFile _cadFile;

        public int InstanceId { get; protected set; }
        public CADFile CadFile 
        { 
            // A null result is not cached, so the parent lookup repeats on every access until a
            // file is found.
            get => _cadFile ?? SetCADFile(); 
            protected set => _cadFile = value; 
        }

        /// <summary>
        /// return a transform by name. Uses a list of meshes as the mesh occurance path
        /// to resolve which model exists in what order
        /// </summary>
        /// <param name="meshPath"> path in order from ancestors to direct child</param>
        /// <returns> null if model part does not exist</returns>
        public Transform GetMeshByName(string[] meshPath)
        {
            var currentModel = transform;

            // find root node in hierarchy
            while (currentModel != null && currentModel.name != meshPath[0])
            {
                currentModel = currentModel.parent;
            }

            // couldn't find root node of supplied path
            if (currentModel == null)
            {
                return null;
            }

            for (var i = 1; i < meshPath.Length; i++)
            {
                var foundChild = false;
 
                // Searches children from last to first, so with duplicate names the last matching
                // child is taken.
                for (var j = currentModel.childCount - 1; !foundChild && j >= 0; j--)
                {
                    if (currentModel.GetChild(j).name == meshPath[i])
                    {
                        currentModel = currentModel.GetChild(j);
                        foundChild = true;
                    }
                }
                
                // couldn't find child on this leaf
                if (!foundChild)
                {
                    // the path does not exist under this model
                    return null;
                }
            }

            return currentModel;
        }

        protected virtual CADFile SetCADFile()
        {
            // Starts at the parent so this object's own component is not returned; a root object
            // has no parent here.
            var layoutInstance = transform.parent.gameObject.GetComponentInParent<BaseLayoutModelInstance>();
            if (layoutInstance == null)
            {
                Debug.LogWarning($"[Instance] failed to get instance type for {this}");
                return null;
            }

            if (layoutInstance is ComponentInstance componentInstance)
            {
                return componentInstance.CadFile;
            }

            if (layoutInstance is SceneryAssembly sceneryAssembly)
            {
                return sceneryAssembly.CadFile;
            }

            Debug.LogWarning($"[Instance] failed to get instance type for {this}");
            
            return null;
        }
    }
}
