// Scene_Game builder (to be written).
using UnityEngine;

static class GameBuilder
{
    public static void Build() { }
    public static void Prefabs(PrefabPool pool) { }
}
