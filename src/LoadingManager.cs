/*
 * Loads scenes in two steps. The static LoadScene stores the target name and opens the
 * loading-screen scene. The instance there fades in, loads the target asynchronously with
 * activation held back, and drives a fill bar toward the load progress. Once the bar is full it
 * fades out and lets the target scene activate. The static _sceneToLoad carries the target across
 * the scene change.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UniRx;
using System;
using UnityEngine.Events;

public class LoadingManager : MonoBehaviour
{
    [Header("Time")]
    public float progressBarSpeed = 2.0f;
    public float fadeDuration = 0.2f;

    [Header("LoadingProgressBar")]
    public CanvasGroup LoadingProgressBar;


    protected float _fadeDuration = 0.5f;
    protected AsyncOperation _asyncOperation;
    protected float _fillTarget = 0;
    static public string LoadingScreenSceneName = "Loading";

    //La scene a charger
    static public string _sceneToLoad = string.Empty;
    //Charger la scene
    public static void LoadScene(string sceneToLoad)
    {

        Debug.Log("LoadingManager.LoadScene: " + sceneToLoad);
        _sceneToLoad = sceneToLoad;
        Application.backgroundLoadingPriority = ThreadPriority.High;

        //Charger la scene de chargement
        if (LoadingScreenSceneName != null)
        {
            SceneManager.LoadScene(LoadingScreenSceneName);
        }

    }

    private Image bar;

    protected virtual void Start()
    {

        // Nothing starts if the loading scene opens without a target; Update still moves bar.
        bar = LoadingProgressBar.GetComponent<Image>();
        if (_sceneToLoad != string.Empty)
        {
            bar.fillAmount = 0;

            PersistentSingleton<SaverGameData>.Instance.FaderOn(false, fadeDuration, () => {
                _asyncOperation = SceneManager.LoadSceneAsync(_sceneToLoad, LoadSceneMode.Single);
                // With activation held back, Unity stops progress at 0.9, so the progress stream
                // ends below 0.9 and its completion sets the target to 1.
                _asyncOperation.allowSceneActivation = false;

                _asyncOperation
                    .ObserveEveryValueChanged(p => p.progress)
                    .TakeWhile(p => p < 0.9f)
                    .Subscribe(p => {
                        _fillTarget = p;
                    },
                    () => {
                        _fillTarget = 1;
                    });

                // The bar only reaches 1 through Update moving it toward the target of 1, so scene
                // activation waits for the animation to finish.
                bar
                    .ObserveEveryValueChanged(x => x.fillAmount)
                    .Where(x => x >= 1.0f)
                    .Take(1)
                    .Subscribe(_ => {
                        PersistentSingleton<SaverGameData>.Instance.FaderOn(true, fadeDuration, () => {
                            _asyncOperation.allowSceneActivation = true;
                        });
                    });

            });
        }
    }


    protected virtual void Update()
    {
        bar.fillAmount = HelpMaths.Approach(bar.fillAmount, _fillTarget, Time.deltaTime * progressBarSpeed);
    }
}
