/*
 * Holds the start screen until two things have happened: ad initialization, and the first save
 * load or save. It then waits skipDelay, fades out, and loads loadScene. Each event sets its own
 * flag. FixedUpdate polls until both flags are true and starts the timer once.
 */
using System;
using SaveGameFree;
using UniRx;
using UnityEngine;

public class StartScreen : MonoBehaviour
{
  [SerializeField]
  private string loadScene;
  [SerializeField]
  private GameObject loadingIndicator;

  [SerializeField]
  private float skipDelay = 3.0f;
  [SerializeField]
  private float fadeDuration = 0.5f;

  private bool isAdsLoaded;
  private bool isSaveLoaded;

  private GameObject loading;

  //----------------------------------------------------------------------------------------------------
  void Awake()
  {
    // The fader starts fully on with zero duration, so the screen is covered from the first frame.
    SaverGameData.Instance.FaderOn(true, 0);

    Saver.OnLoaded += OnSaveLoadGameData;
    Saver.OnSaved  += OnSaveLoadGameData;
    // If ads are not ready yet, a loading indicator is placed inside the fader until OnAdsLoaded
    // removes it.
    if (!GBNHZinit.isLoaded)
    {
      GBNHZinit.AddOnLoadListener(OnAdsLoaded);
      loading                       = Instantiate(loadingIndicator);
      loading.transform.localScale  = Vector3.one;
      loading.transform.SetParent(SaverGameData.Instance.Fader.transform, false);
      loading.transform.SetSiblingIndex(transform.GetSiblingIndex());
    }
    else
    {
      SaverGameData.Instance.FaderOn(false, fadeDuration);
      isAdsLoaded = true;
    }
  }

  //----------------------------------------------------------------------------------------------------
  private void OnSaveLoadGameData(System.Object obj)
  {
    // Unsubscribing from both events means only the first load or save counts.
    Saver.OnLoaded -= OnSaveLoadGameData;
    Saver.OnSaved  -= OnSaveLoadGameData;
    isSaveLoaded = true;
  }

  //----------------------------------------------------------------------------------------------------
  private void OnAdsLoaded(bool ok)
  {
    SaverGameData.Instance.FaderOn(false, fadeDuration);
    GBNHZinit.RemoveOnLoadListener(OnAdsLoaded);
    // The bool result is not checked, so the screen continues whether or not ad setup succeeded.
    DestroyImmediate(loading);
    isAdsLoaded = true;
  }

  //----------------------------------------------------------------------------------------------------
  void Start()
  {
    SaverGameData.Instance.FaderOn(true, 0);
  }

  //----------------------------------------------------------------------------------------------------
  void FixedUpdate()
  {
    if (isAdsLoaded && isSaveLoaded)
    {
      // Clearing both flags keeps later FixedUpdate ticks from starting a second timer.
      isAdsLoaded  = false;
      isSaveLoaded = false;
      Observable.Timer(TimeSpan.FromSeconds(skipDelay)).Take(1).Subscribe(_ =>
      {
        // The scene loads only after the fade back on finishes.
        SaverGameData.Instance.FaderOn(true, fadeDuration, () =>
        {
          LoadingManager.LoadScene(loadScene);
        });
      }).AddTo(this);
    }
  }
}
