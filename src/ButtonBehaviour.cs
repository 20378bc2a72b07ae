/// <summary>
/// The program's button component: a click invokes its onClick when it is interactable.
/// </summary>
public class ButtonBehaviour : XR.UI.BaseTSButton
{
}
