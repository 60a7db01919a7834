// Scene_Main builder (to be written).
using UnityEngine;

static class MainBuilder
{
    public static void Build() { }
    public static void Prefabs(PrefabPool pool) { }
}
