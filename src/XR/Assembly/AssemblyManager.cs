using System;
using System.Collections.Generic;
using UnityEngine;
using XR.CADModel;
using XR.External;

namespace XR.Assembly
{
    /// <summary>
    /// The loaded model: its root object, its top node and the turn that stands it upright.
    /// </summary>
    public class AssemblyManager : MonoBehaviour
    {
        public static AssemblyManager Instance { get; private set; }

        public Guid Id { get; private set; }

        public string Name => CadFile != null ? CadFile.Name : string.Empty;

        public CADFile CadFile { get; private set; }

        public GameObject Root { get; private set; }

        public MeshNodeViewModel RootNode { get; private set; }

        /// <summary>
        /// The top node of the model, under the root.
        /// </summary>
        public Transform GetChildren => RootNode.transform;

        public Quaternion AxisRotation { get; private set; } = Quaternion.identity;

        public void SetAssembly(CADFile file, GameObject root, MeshNodeViewModel rootNode, Quaternion axisRotation)
        {
            CadFile = file;
            Id = file != null ? file.Id : Guid.Empty;
            Root = root;
            RootNode = rootNode;
            AxisRotation = axisRotation;
        }

        /// <summary>
        /// Fills the dictionary with the model's components by instance name, and gives it.
        /// </summary>
        public Dictionary<string, MeshNodeViewModel> GetAllComponents(Dictionary<string, MeshNodeViewModel> components)
        {
            foreach (KeyValuePair<string, MeshNodeViewModel> component in AssemblyDictionary.Instance.Components)
            {
                components[component.Key] = component.Value;
            }
            return components;
        }

        /// <summary>
        /// Removes the loaded model.
        /// </summary>
        public void Clear()
        {
            if (Root != null)
            {
                Destroy(Root);
            }
            if (RootNode != null)
            {
                Destroy(RootNode.gameObject);
            }
            SetAssembly(null, null, null, Quaternion.identity);
        }

        private void Awake()
        {
            Instance = this;
        }
    }
}
