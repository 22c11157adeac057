using System;
using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// Scene changes, and the battle's background music paths.
/// </summary>
public class UILoading : MonoBehaviour
{
    public const string BG_SOUND1 = "Sounds/bg_battle";
    // The melee round's last minute.
    public const string BG_SOUND2 = "Sounds/bg_battle_end";

    public static void LoadNewScene(string sceneName, Action onLoaded, Action<float> onProgress)
    {
        LoadNewSceneIndependen(sceneName, onLoaded, onProgress);
    }

    /// <summary>
    /// Loads the scene from an object of its own, kept across the load, so it relies on nothing of
    /// the current scene (ReStart has already destroyed the game root). Once the new scene is up
    /// it reports full progress, calls onLoaded and goes.
    /// </summary>
    public static void LoadNewSceneIndependen(string sceneName, Action onLoaded, Action<float> onProgress)
    {
        GameObject go = new GameObject("UILoading");
        DontDestroyOnLoad(go);
        UILoading loading = go.AddComponent<UILoading>();
        loading.StartCoroutine(loading.Load(sceneName, onLoaded, onProgress));
    }

    IEnumerator Load(string sceneName, Action onLoaded, Action<float> onProgress)
    {
        SceneManager.LoadScene(sceneName);
        // The scene is up by the next frame.
        yield return null;
        if (onProgress != null)
        {
            onProgress(1f);
        }
        if (onLoaded != null)
        {
            onLoaded();
        }
        Destroy(gameObject);
    }
}
