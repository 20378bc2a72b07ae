/*
 * Drives the desktop player with input axes and buttons and checks where it ends up. Walking stays
 * on the floor, and flight lifts the player only in fly mode. Move Faster outpaces a walk,
 * movement stops at the world's edge, mouse lock turns the view only while locked, and Return to
 * Floor brings the player down. _player looks up the Player object each time it is read.
 */
using UnityEngine;
using Xunit;

/// <summary>
/// The desktop player: walking and flying within the world scene, the mouse lock and the floor.
/// </summary>
public class PlayerInputTests : TestScene
{
    private static Transform _player => Find("Player").transform;

    [Fact]
    public void MoveAxesWalkAndFlightFliesOnlyInFlyMode()
    {
        // Flight input in walk mode must leave the height at zero, to three decimal places.
        Run("axis Move Vertical 1", "axis Flight 1", "frames 30", "axis Move Vertical 0", "axis Flight 0", "frames 30");
        Assert.True(_player.position.z > 1f);
        Assert.Equal(0f, _player.position.y, 3);

        Run("button Toggle Fly Mode");
        Assert.Equal("Fly mode", Text("Canvas/Hud/NavigationModeHint"));
        Run("axis Flight 1", "frames 20", "axis Flight 0", "frames 30");
        Assert.True(_player.position.y > 0.5f);

        Run("button Toggle Fly Mode");
        Assert.Equal("Walk mode", Text("Canvas/Hud/NavigationModeHint"));
        // The mode hint hides itself after enough frames.
        Run("frames 120");
        Assert.False(Find("Canvas/Hud/NavigationModeHint").activeSelf);

        // Disabling and re-enabling the navigation component must leave the toggle working, so
        // from walk mode it again turns fly mode on.
        NavigationBehaviourDesktop navigation = Find("Player").GetComponent<NavigationBehaviourDesktop>();
        navigation.enabled = false;
        navigation.enabled = true;
        Run("button Toggle Fly Mode");
        Assert.Equal("Fly mode", Text("Canvas/Hud/NavigationModeHint"));
    }

    [Fact]
    public void MoveFasterCoversMoreGroundAndMovesStayInsideTheWorldScene()
    {
        Run("axis Move Vertical 1", "frames 60");
        float walked = _player.position.z;
        Run("hold Move Faster", "frames 60");
        // In the second 60 frames the player must cover more than twice the distance of the first
        // 60.
        Assert.True(_player.position.z - walked > 2f * walked);

        // After long walking the player stops at the world's edge, between 19.5 and 20.1 along z.
        Run("frames 600");
        Assert.InRange(_player.position.z, 19.5f, 20.1f);
    }

    [Fact]
    public void ToggleMouseLockLocksAndFreesTheCursorAndReturnToFloorLandsTheFeet()
    {
        CanvasGroup menu = Find("Canvas/InteractionMenu").GetComponent<CanvasGroup>();
        Run("button Toggle Mouse Lock", "axis Mouse X 5", "frames 5");
        Assert.Equal(CursorLockMode.Locked, Cursor.lockState);
        Assert.False(Cursor.visible);
        Assert.True(Find("Canvas/Hud/Crosshair").activeSelf);
        // While locked, the interaction menu is half transparent.
        Assert.Equal(0.5f, menu.alpha);
        float turned = _player.eulerAngles.y;
        Assert.True(turned > 5f);

        Run("button Toggle Mouse Lock", "frames 5");
        Assert.Equal(CursorLockMode.None, Cursor.lockState);
        Assert.True(Cursor.visible);
        Assert.False(Find("Canvas/Hud/Crosshair").activeSelf);
        Assert.Equal(1f, menu.alpha);
        // The Mouse X axis is still at 5 after unlocking, yet the heading must not change.
        Assert.Equal(turned, _player.eulerAngles.y);

        Run("axis Mouse X 0", "button Toggle Fly Mode", "axis Flight 1", "frames 20", "axis Flight 0", "frames 20");
        Assert.True(_player.position.y > 0.5f);
        Run("button Return to Floor");
        Assert.Equal(0f, _player.position.y, 3);
    }
}
