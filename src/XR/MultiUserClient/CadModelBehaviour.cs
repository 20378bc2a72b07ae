namespace XR.MultiUserClient
{
    /// <summary>
    /// The session's model on this client.
    /// </summary>
    public class CadModelBehaviour : BaseCadModelBehaviour
    {
    }
}
