/*
 * Keeps a shared list of outline effect behaviours so that all of them can be removed together:
 * RemoveAll destroys each one and then empties the list.
 */
using System.Collections.Generic;
using UnityEngine;

namespace XR.General
{
    /// <summary>
    /// The outline effects drawn on highlighted components.
    /// </summary>
    public static class ActiveOutlineEffects
    {
        private static readonly List<Behaviour> _effects = new List<Behaviour>();

        public static void Add(Behaviour effect) => _effects.Add(effect);

        public static void RemoveAll()
        {
            _effects.ForEach(Object.Destroy);
            _effects.Clear();
        }
    }
}
