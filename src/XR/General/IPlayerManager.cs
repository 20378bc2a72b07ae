namespace XR.General
{
    /// <summary>
    /// The platform's player manager: mouse lock, position and teleports of the player.
    /// </summary>
    public interface IPlayerManager
    {
    }
}
