using UnityEngine;

/// <summary>
/// Plays the program's feedback sounds where they happen.
/// </summary>
public class AudioFeedbackManager : MonoBehaviour
{
    [SerializeField] private AudioClip _failClip;
    [SerializeField] private AudioClip _tapClip;

    public static AudioFeedbackManager Instance { get; private set; }

    /// <summary>
    /// The sound of an action refused.
    /// </summary>
    public void Fail(Vector3 position) => AudioSource.PlayClipAtPoint(_failClip, position);

    /// <summary>
    /// The sound of a press taken.
    /// </summary>
    public void Tap(Vector3 position) => AudioSource.PlayClipAtPoint(_tapClip, position);

    private void Awake()
    {
        Instance = this;
    }
}
