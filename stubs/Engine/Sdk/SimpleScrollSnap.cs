// Stand-in for Simple Scroll-Snap: TCountPopup only imports its namespace, which a compiled library has
// only through a type, so its component type is here without members.
using UnityEngine;

namespace DanielLochner.Assets.SimpleScrollSnap
{
    public class SimpleScrollSnap : MonoBehaviour { }
}
