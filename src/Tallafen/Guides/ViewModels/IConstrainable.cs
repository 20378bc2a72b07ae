namespace Tallafen.Guides.ViewModels
{
    /// <summary>
    /// Something the transform constraints panel sets constraints on.
    /// </summary>
    public interface IConstrainable
    {
    }
}
