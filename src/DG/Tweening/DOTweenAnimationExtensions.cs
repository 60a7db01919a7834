/*
 * Extension that tests whether a component is T or derives from it; null yields false.
 */
using UnityEngine;

namespace DG.Tweening
{
    public static class DOTweenAnimationExtensions
    {
        public static bool IsSameOrSubclassOf<T>(this Component t) { return t is T; }
    }
}
