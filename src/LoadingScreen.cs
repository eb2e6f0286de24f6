/*
 * Shows a loading overlay and swaps one additively loaded scene for another. LoadScene accepts a
 * build index or a scene path. It queues the unload of the previous scene and an additive load
 * with activation held back, then starts GetSceneLoadProgress. That coroutine waits on the queued
 * operations, releases activation once the load reaches 0.9, makes the new scene active and can
 * hide the overlay. lastSceneLoaded carries the scene to unload from one call to the next.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class LoadingScreen : MonoBehaviour
{
    public Canvas LoadingScreenCanvas;
    public Behaviour[] LoadingScreenComponents;
    public Transform SymbolTrf;

    /// <summary>
    /// Build index or name of the scene the next LoadScene unloads; it starts as "1", so the first
    /// call unloads build index 1.
    /// </summary>
    string lastSceneLoaded = "1";

    List<AsyncOperation> scenesLoading = new List<AsyncOperation>();

    AsyncOperation loadingSceneOperation;

    bool loadingLevel = false;
    /// <summary>
    /// Average progress of all queued operations as a percentage, recomputed each frame while
    /// loading.
    /// </summary>
    float totalScenesProgress;

    float generationProgress;

    private void Awake()
    {
        MasterManager.LoadingScreen = this;
    }

    public void ToggleLoadingComponents(bool _toggle)
    {
        if (_toggle)
        {
            // Resets the symbol to 90 degrees about Y each time the overlay is shown.
            SymbolTrf.localEulerAngles = Vector3.up * 90;
        }

        LoadingScreenCanvas.enabled = _toggle;
        for (int i = 0; i < LoadingScreenComponents.Length; i++)
        {
            LoadingScreenComponents[i].enabled = _toggle;
        }
    }

    public void LoadScene(int _id, bool _hideLoadScreenAuto = true)
    {
        LoadScene(_id.ToString(), _hideLoadScreenAuto);
    }

    public void LoadScene(string _id, bool _hideLoadScreenAuto = true)
    {
        int i = -1;
        bool isBuildIndex = int.TryParse(_id, out i);

        if (!isBuildIndex)
        {
            // A non-numeric id is treated as a path, so "Assets/Scenes/Level.unity" becomes
            // "Level".
            string[] _scenePath = _id.Split('/');
            _id = _scenePath[_scenePath.Length - 1].Replace(".unity", string.Empty);
        }

        ToggleLoadingComponents(true);

        int temp = -1;
        if (int.TryParse(lastSceneLoaded, out temp))
        {
            scenesLoading.Add(SceneManager.UnloadSceneAsync(temp));
        }
        else
        {
            scenesLoading.Add(SceneManager.UnloadSceneAsync(lastSceneLoaded));
        }
        if (isBuildIndex)
        {
            loadingSceneOperation = SceneManager.LoadSceneAsync(i, LoadSceneMode.Additive);
            // With activation disabled, the load waits at 0.9 progress until GetSceneLoadProgress
            // allows activation.
            loadingSceneOperation.allowSceneActivation = false;
            loadingSceneOperation.priority = -10;
            scenesLoading.Add(loadingSceneOperation);
        }
        else
        {
            loadingSceneOperation = SceneManager.LoadSceneAsync(_id, LoadSceneMode.Additive);
            loadingSceneOperation.allowSceneActivation = false;
            loadingSceneOperation.priority = -10;
            scenesLoading.Add(loadingSceneOperation);
        }
        // Stored already trimmed, so GetSceneLoadProgress and the next call see a plain name or
        // index string.
        lastSceneLoaded = _id;

        StartCoroutine(GetSceneLoadProgress(_hideLoadScreenAuto));
    }

    public IEnumerator GetSceneLoadProgress(bool _hideLoadScreenAuto = true)
    {
        loadingLevel = true;

        for (int i = 0; i < scenesLoading.Count; i++)
        {
            while (!scenesLoading[i].isDone)
            {
                totalScenesProgress = 0;

                foreach (AsyncOperation operation in scenesLoading)
                {
                    totalScenesProgress += operation.progress;
                }

                // For example, an unload finished at 1.0 and a load at 0.9 give (1.9 / 2) * 100 =
                // 95.
                totalScenesProgress = (totalScenesProgress / scenesLoading.Count) * 100f;

                // A load with activation disabled stops at 0.9; after half a second of real time,
                // activation is allowed so the load can finish.
                if (loadingSceneOperation.progress >= 0.9f)
                {
                    yield return new WaitForSecondsRealtime(0.5f);

                    loadingSceneOperation.allowSceneActivation = true;
                }

                yield return null;
            }
        }

        int tempScene = -1;
        if (int.TryParse(lastSceneLoaded, out tempScene))
        {
            // The new scene is made active only after every queued operation reports done.
            SceneManager.SetActiveScene(SceneManager.GetSceneByBuildIndex(tempScene));
        }
        else
        {
            SceneManager.SetActiveScene(SceneManager.GetSceneByName(lastSceneLoaded));
        }

        loadingLevel = false;

        if (_hideLoadScreenAuto)
        {
            ToggleLoadingComponents(false);
        }
    }

    public IEnumerator GetGenerationProgress()
    {
        // Yields a single frame and reports no progress.
        yield return null;
    }
}
