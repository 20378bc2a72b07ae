/*
 * Checks hover tooltips, the axes gizmo and the avatars setting by driving pointer and keyboard
 * commands and reading the resulting transforms, alpha and pivots. The tooltip has a show delay, a
 * show time and a flip at the right screen edge. The gizmo snaps to a target, then moves or turns
 * it through its handles.
 */
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// Tooltips on hover, the axes gizmo and the avatars setting.
/// </summary>
public class TooltipAndAxesTests : TestScene
{
    [Fact]
    public void HoveringShowsTheTooltipAfterTheDelayBesideThePointerUntilTheShowTimeOrExit()
    {
        CanvasGroup tooltip = Find("Canvas/Tooltip").GetComponent<CanvasGroup>();
        // The tooltip stays transparent at first and becomes visible only after the delay, within
        // six frames.
        Run("mouse 400 300", "enter Canvas/InteractionMenu/Zoom");
        Assert.Equal(0f, tooltip.alpha);
        Run("frames 6");
        Assert.Equal(1f, tooltip.alpha);
        Assert.Equal("Zoom", Text("Canvas/Tooltip/Name"));
        Assert.Equal(new Vector3(-550f, -250f, 0f), tooltip.transform.localPosition);
        // After 120 more frames the show time has run out and the tooltip fades even while the
        // pointer stays on the control.
        Run("frames 120");
        Assert.Equal(0f, tooltip.alpha);

        // Moving to another control restarts the delay, so seven frames pass before the new
        // tooltip shows its name and description.
        Run("exit Canvas/InteractionMenu/Zoom", "enter Canvas/InteractionMenu/Version", "frames 7");
        Assert.Equal(1f, tooltip.alpha);
        Assert.Equal(("Version 1.0", "The version of this viewer."), (Text("Canvas/Tooltip/Name"), Text("Canvas/Tooltip/Description")));
        // Leaving the control hides the tooltip at once, without waiting for the show time.
        Run("exit Canvas/InteractionMenu/Version");
        Assert.Equal(0f, tooltip.alpha);
    }

    [Fact]
    public void OnAScaledCanvasTheTooltipFlipsOnlyAtTheScreensRightEdge()
    {
        // The scaler's work for a screen of half the canvas's size.
        Find("Canvas").transform.localScale = new Vector3(0.5f, 0.5f, 1f);
        Find("Canvas").transform.localPosition = new Vector3(480f, 270f, 0f);
        RectTransform tooltip = (RectTransform)Find("Canvas/Tooltip").transform;
        Run("mouse 600 300", "enter Canvas/InteractionMenu/Zoom");
        // A pivot x of 0 puts the tooltip to the right of the pointer. At x = 900 it flips to 1
        // and sits on the left instead.
        Assert.Equal(new Vector2(0f, 1f), tooltip.pivot);
        Run("mouse 900 300");
        Assert.Equal(new Vector2(1f, 1f), tooltip.pivot);
    }

    [Fact]
    public void AxesGizmoSnapsToTheTestObjectAndItsHandlesHoverAndDragIt()
    {
        Transform axes = Find("Axes").transform, target = Find("TestObject").transform;
        // Key B snaps the gizmo onto the test object's position.
        Run("key B");
        Assert.Equal(target.position, axes.position);

        Run("mouse 1365 540");
        // Hovering the X move handle enlarges it to the hover scale.
        Assert.Equal(new Vector3(0.1f, 0.6f, 0.1f), Find("Axes/TranslateX").transform.localScale);
        // Dragging the X handle moves the target, and the gizmo moves with it.
        Run("hold Primary Click", "mouse 1500 540", "release Primary Click", "frames 1");
        Assert.InRange(target.position.x, 2.6f, 2.8f);
        Assert.Equal(axes.position, target.position);

        // Dragging the turn handle rotates only about the vertical axis, so x and z stay at 0.
        Run("mouse 1236 540", "hold Primary Click", "mouse 1100 540", "release Primary Click", "frames 1");
        Vector3 turned = target.eulerAngles;
        Assert.True(turned.y > 1f);
        Assert.Equal((0f, 0f), (turned.x, turned.z));

        // Space aligns the gizmo's rotation with the target's.
        Run("key Space");
        Assert.Equal(turned, axes.eulerAngles);

        // With no target set, snapping and aligning must do nothing rather than log an exception.
        Inspector.Set(Find("Axes").GetComponent<AxesController>(), "_testObject", null);
        Run("key B", "key Space");
        Assert.Equal(0, EngineHost.Log.Count(line => line.StartsWith("Exception")));
    }

    [Fact]
    public void GrabbingATurnHandleAfterSnappingAgainKeepsTheTargetsRotation()
    {
        Transform target = Find("TestObject").transform;
        target.rotation = Quaternion.Euler(0f, 30f, 0f);
        // Pressing and releasing the turn handle without moving after a fresh snap must leave the
        // 30° turn unchanged.
        Run("key B", "mouse 1131 540", "hold Primary Click", "release Primary Click", "frames 1");
        Assert.Equal(new Vector3(0f, 30f, 0f), target.eulerAngles);
    }

    [Fact]
    public void ShowAvatarsToggleRecordsTheSetting()
    {
        // The first click turns avatars off, so the setting starts on.
        Run("click Canvas/InteractionMenu/Settings/ShowAvatars");
        Assert.False(ApplicationManager.Instance.IsShowingAvatars);
        Run("click Canvas/InteractionMenu/Settings/ShowAvatars");
        Assert.True(ApplicationManager.Instance.IsShowingAvatars);
    }
}
