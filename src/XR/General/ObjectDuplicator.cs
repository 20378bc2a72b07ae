/*
 * Builds a look-alike of an object by walking its hierarchy. Each transform gets an empty game
 * object with the same name and local pose, and only mesh filters carry over, each paired with a
 * renderer in the given material. The copy's root is then moved to the original's world pose.
 */
using UnityEngine;

namespace XR.General
{
    /// <summary>
    /// Makes a copy of an object to be seen only: its hierarchy and meshes, drawn in one material,
    /// with none of its scripts or colliders.
    /// </summary>
    public static class ObjectDuplicator
    {
        public static GameObject DuplicateObject(GameObject original, Material material)
        {
            GameObject copy = Duplicate(original.transform, null, material);
            copy.transform.position = original.transform.position;
            copy.transform.rotation = original.transform.rotation;
            // The root copy has no parent, so its local scale takes the original's lossy scale to
            // match its world size.
            copy.transform.localScale = original.transform.lossyScale;
            return copy;
        }

        private static GameObject Duplicate(Transform source, Transform parent, Material material)
        {
            GameObject copy = new GameObject(source.name);
            copy.transform.SetParent(parent, false);
            copy.transform.localPosition = source.localPosition;
            copy.transform.localRotation = source.localRotation;
            copy.transform.localScale = source.localScale;
            MeshFilter mesh = source.GetComponent<MeshFilter>();
            if (mesh != null)
            {
                // The mesh is shared, not copied, so edits to it show on both objects.
                copy.AddComponent<MeshFilter>().sharedMesh = mesh.sharedMesh;
                copy.AddComponent<MeshRenderer>().material = material;
            }
            foreach (Transform child in source)
            {
                Duplicate(child, copy.transform, material);
            }
            return copy;
        }
    }
}
