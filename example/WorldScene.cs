using UnityEngine;
using static Inspector;

/// <summary>
/// Builds the world scene, the room the models are shown in: a floor and four walls.
/// </summary>
public static class WorldScene
{
    public static void Build()
    {
        Transform room = new GameObject("Room").transform;
        Box("Floor", room, new Vector3(0f, -0.05f, 0f), new Vector3(40f, 0.1f, 40f));
        Box("NorthWall", room, new Vector3(0f, 2.5f, 20f), new Vector3(40f, 5f, 0.2f));
        Box("SouthWall", room, new Vector3(0f, 2.5f, -20f), new Vector3(40f, 5f, 0.2f));
        Box("EastWall", room, new Vector3(20f, 2.5f, 0f), new Vector3(0.2f, 5f, 40f));
        Box("WestWall", room, new Vector3(-20f, 2.5f, 0f), new Vector3(0.2f, 5f, 40f));
    }

    private static void Box(string name, Transform parent, Vector3 position, Vector3 size)
    {
        GameObject box = Child(name, parent);
        box.transform.localPosition = position;
        box.AddComponent<BoxCollider>().size = size;
    }
}
