// Stand-in for the Unity player's scenes: what the game's scenes hold that its code reaches by name.
using UnityEngine;
using UnityEngine.EventSystems;

public static class Scenes
{
    public static void Register()
    {
        EngineLoop.Scenes["GameStart"] = BuildGameStart;
        EngineLoop.Scenes["EatMain"] = BuildEatMain;
    }

    /// <summary>The start scene: LuaGameMain with UIRoot/Canvas and UIRoot/UICamera.</summary>
    static void BuildGameStart()
    {
        GameObject root = new GameObject("LuaGameMain");
        GameObject uiRoot = Child(root, "UIRoot", Vector3.zero);
        GameObject canvas = Child(uiRoot, "Canvas", Vector3.zero);
        canvas.AddComponent<RectTransform>();
        Canvas screen = canvas.AddComponent<Canvas>();
        canvas.AddComponent<EventSystem>();
        // The UI is drawn by the UI camera (a screen-space camera canvas), which the game's UI code projects through.
        screen.worldCamera = Child(uiRoot, "UICamera", Vector3.zero).AddComponent<Camera>();
        root.AddComponent<LuaGameMain>();
    }

    /// <summary>The battle scene: BattleMain, the main camera following the own fish, the minimap camera following it, and both arenas with their spawn points and safe-zone renderer.</summary>
    static void BuildEatMain()
    {
        GameObject camera = new GameObject("Main Camera");
        camera.tag = "MainCamera";
        camera.transform.position = new Vector3(0, 0, -10);
        camera.AddComponent<Camera>();
        camera.AddComponent<MyFollowTarget>();
        GameObject miniMap = new GameObject("MiniMapCamera");
        miniMap.AddComponent<Camera>();
        miniMap.AddComponent<MiniMapCamera>();
        foreach (string mode in new[] { "MELEE", "ESCAPE" })
        {
            GameObject arena = new GameObject("Scene_" + mode);
            GameObject born = Child(arena, "BornPoint", Vector3.zero);
            for (int i = 1; i <= 4; i++)
                Child(born, "BornPoint" + i, new Vector3(i % 2 == 0 ? 8 : -8, i > 2 ? 8 : -8, 0));
            Child(arena, "pollution", Vector3.zero).AddComponent<Renderer>();
        }
        new GameObject("BattleMain").AddComponent<BattleMain>();
    }

    static GameObject Child(GameObject parent, string name, Vector3 position)
    {
        GameObject go = new GameObject(name);
        go.transform.SetParent(parent.transform, false);
        go.transform.localPosition = position;
        return go;
    }
}
