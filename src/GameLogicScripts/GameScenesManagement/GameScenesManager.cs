/*
 * Loads a scene asynchronously in a coroutine on this component and passes the load's progress to
 * the display's loader bar every frame. When loading ends it notifies listeners with the scene's
 * type. LoadLevelOnAsync is the only entry point, and it always tags the scene as a game level.
 */
using System;
using System.Collections;
using CoreScripts.DisplayManagement;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace GameLogicScripts.GameScenesManagement
{
    /// <summary>
    /// Loads scenes in the background, moving the loader's bar, and raises OnSceneLoadComplete
    /// once a scene is in place.
    /// </summary>
    public class GameScenesManager : MonoBehaviour
    {
        public event Action<GameSceneData> OnSceneLoadComplete;

        public void Initialize()
        {
        }

        public void LoadLevelOnAsync(string sceneName)
        {
            StartCoroutine(LoadSceneCoroutine(sceneName, GameSceneType.GameLevel));
        }

        private IEnumerator LoadSceneCoroutine(string sceneName, GameSceneType sceneType)
        {
            AsyncOperation loading = SceneManager.LoadSceneAsync(sceneName);
            // This is polled once per frame, and progress is forwarded exactly as reported.
            while (!loading.isDone)
            {
                DisplayManager.Instance.UpdateLoaderProgress(loading.progress);
                yield return null;
            }

            // The loop exits as soon as isDone is set, before the last progress value is shown, so
            // the bar is forced to full here.
            DisplayManager.Instance.UpdateLoaderProgress(1f);
            Debug.Log("Scene '" + sceneName + "' loaded");
            if (OnSceneLoadComplete != null)
            {
                OnSceneLoadComplete(new GameSceneData(sceneType));
            }
        }
    }
}
