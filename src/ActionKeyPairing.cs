/*
 * Holds one action's label and the key label shown beside it.
 */
using UnityEngine;

public class ActionKeyPairing
{
    public string _action;
    public string _key;

    public ActionKeyPairing(string actionText, string keyText)
    {
        _action = actionText;
        _key = keyText;
    }
}
