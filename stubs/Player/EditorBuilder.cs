// Scene_Editor builder (to be written).
using UnityEngine;

static class EditorBuilder
{
    public static void Build() { }
    public static void Prefabs(PrefabPool pool) { }
}
