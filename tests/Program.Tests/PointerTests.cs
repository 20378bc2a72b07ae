/*
 * Tests the desktop pointer. It checks what the gaze ray focuses, and how a primary click selects
 * a model-layer object through ApplicationManager's OnSelectMeshNode handler. It also checks the
 * gesture values for zoom, revolve and move, mouse-drag rotation and swipe direction, the
 * fullscreen keys, and how a focused text field blocks movement. _gestures reads
 * GestureManagerDesktop.Instance on each use.
 */
using UnityEngine;
using Xunit;

/// <summary>
/// The pointer: the gaze ray, clicks, gestures, mouse drags, fullscreen and typing.
/// </summary>
public class PointerTests : TestScene
{
    private static GestureManagerDesktop _gestures => GestureManagerDesktop.Instance;

    [Fact]
    public void PrimaryClickSelectsThePartUnderThePointerUnlessAHandlerReplacedIt()
    {
        GameObject part = Find("TestObject");
        // The object is put on the model layer so the gaze ray treats it as a hologram.
        part.layer = ViewerScene.ModelLayer;
        Transform selected = null;
        // Replacing the handler lets the test capture what a click selects.
        ApplicationManager.Instance.OnSelectMeshNode = item => selected = item;
        Run("mouse 1272 540");
        Assert.Same(part, GazeManagerDesktop.Instance.FocusedObject);
        Assert.True(GazeManagerDesktop.Instance.IsOnHologram);

        Run("button Primary Click");
        Assert.Same(part.transform, selected);

        int pressed = 0, released = 0;
        selected = null;
        _gestures.PointerTriggerPressed += () => pressed++;
        _gestures.PointerTriggerReleased += () => released++;
        // A hold and a release given as separate steps fire the press and release events once
        // each, but select nothing.
        Run("hold Primary Click", "release Primary Click");
        Assert.Null(selected);
        Assert.Equal((1, 1), (pressed, released));
    }

    [Fact]
    public void GestureInputGivesTheChosenGesturesValues()
    {
        // One scroll step gives a value that depends on the chosen gesture: 2 when zooming, and
        // -10 for a step back when moving along Z.
        Run("click Canvas/InteractionMenu/Zoom", "scroll 1");
        Assert.True(_gestures.IsZooming);
        Assert.Equal(2f, _gestures.GestureValue);

        Run("click Canvas/InteractionMenu/Revolve", "axis Gesture Horizontal 1");
        Assert.False(_gestures.IsZooming);
        Assert.True(_gestures.IsRotatingAboutY);
        Assert.Equal(1f, _gestures.GestureValue);

        Run("axis Gesture Horizontal 0", "click Canvas/InteractionMenu/Move", "scroll -1");
        Assert.True(_gestures.IsFollowZ);
        Assert.Equal(-10f, _gestures.GestureValue);
    }

    [Fact]
    public void MouseDragRotatesAndAQuickLongReleaseSwipes()
    {
        // The mouse gesture rotates at once; the gesture manager sees it one frame later,
        // reporting the 50 pixel move as 12.5.
        Run("click Canvas/InteractionMenu/Rotate", "mouse 100 100", "hold Primary Click", "frames 20", "mouse 150 100");
        Assert.True(MouseGesture.Instance.IsRotating);
        Run("frames 1");
        Assert.True(_gestures.IsRotating);
        Assert.Equal(new Vector2(12.5f, 0f), _gestures.GesturePosition);

        // A quick release after moving 200 pixels up reads as an upward swipe.
        Run("release Primary Click", "hold Primary Click", "mouse 150 300", "release Primary Click");
        Assert.Equal(MouseGesture.Direction.Up, MouseGesture.Instance.SwipeDirection);
    }

    [Fact]
    public void FullscreenToggleAndAltEnterSwitchFullscreen()
    {
        Run("button Fullscreen Toggle");
        Assert.True(Screen.fullScreen);
        // Alt held with Enter switches back out of fullscreen.
        Run("hold Fullscreen Toggle Alt", "button Fullscreen Toggle Enter");
        Assert.False(Screen.fullScreen);
    }

    [Fact]
    public void TypingInATextFieldStopsMovementUntilItLosesFocus()
    {
        Transform player = Find("Player").transform;
        Run("click Canvas/Open", "type Canvas/FormPanel/SearchField bolt", "axis Move Vertical 1", "frames 20");
        Assert.True(_gestures.InputFieldFocused);
        Assert.Equal(0f, player.position.z);

        // Clicking elsewhere takes focus from the field, and the move axis, still held, walks the
        // player again.
        Run("click Canvas/Controls", "frames 20");
        Assert.False(_gestures.InputFieldFocused);
        Assert.True(player.position.z > 0f);
    }
}
