using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The walkable surfaces of the layout's scenery: a moved piece of scenery changes them, and is
/// kept for the walkable mesh of its root to be built again.
/// </summary>
public class NavigationManager : MonoBehaviour
{
    private readonly List<(Transform, Transform)> _modifiedMeshes = new List<(Transform, Transform)>();

    public static NavigationManager Instance { get; private set; }

    public void ModifyMeshes(Transform root, Transform piece) => _modifiedMeshes.Add((root, piece));

    private void Awake()
    {
        Instance = this;
    }
}
