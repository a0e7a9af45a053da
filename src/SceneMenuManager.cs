/*
 * Sets up the menu scene from the persistent SaverGameData: it spawns the world and one car model
 * per car, keeps only the navigated car visible, binds the money labels and autosaves when money
 * changes. The navigation methods swap in the panel whose GameObject name matches a
 * SceneMenuState. Popups are copied onto the persistent canvas. LoadGame fades out before loading
 * the scene for a location. All subscriptions are collected in disposables and released on
 * destroy.
 */
using DigitalRuby.SoundManagerNamespace;
using LANRIDOR;
using System;
using System.Collections.Generic;
using UniRx;
using UnityEngine;
using UnityEngine.UI;

#pragma warning disable 0649

//менеджер сцены меню

public class SceneMenuManager : Singleton<SceneMenuManager>
{
    [Header("Init")]
    [SerializeField] private GameObject world;
    [SerializeField] private Transform pointCars;
    public List<ChangerSkinCar> visualCars;

    [Space(10)]
    [SerializeField] private List<string> namesGameScene;   //имена сцен для каждой локации

    [Space(10)]
    [SerializeField] private List<CanvasGroup> panels;      //панельки меню

    [HideInInspector]
    public IntReactiveProperty navigatedCar = new IntReactiveProperty(0);   //текущая отображаемая машина

    [Header("Popup Panels")]
    //попапы
    public GameObject popupRateUs;
    public GameObject popupNoMoney;
    public GameObject popupExit;
    public GameObject popupLicense;

    [Header("Counts")]
    public List<Text> txtMoneyCounts;   //отображение баланса

    public enum SceneMenuState { MainMenu, Shop, Levels };  //для навигации
    private SceneMenuState state;

    //от случайных подписок при ненадлежащем освобождении 
    public CompositeDisposable disposables = new CompositeDisposable();

    private PanelPopup panelPopupExit;

    private float fadeDuration = 0.5f;

    /// <summary>
    /// SaverGameData must already hold loaded gameData, and visualCars may not have more entries
    /// than gameData.cars, since each car i reads cars[i].
    /// </summary>
    protected override void Awake()
    {
        base.Awake();

        SaverGameData dataStorage = SaverGameData.Instance;
        
        if (world != null)
            Instantiate(world);
        //создаём видимые машины 
        for (int i = 0; i < visualCars.Count; i++)
        {
            // Each prefab reference in the list is replaced by its spawned copy under pointCars,
            // so later code works on the instances.
            visualCars[i] = Instantiate(visualCars[i].gameObject, pointCars)
                            .GetComponent<ChangerSkinCar>();                                                
            
            visualCars[i].transform.localPosition = Vector3.zero;
            visualCars[i].transform.localRotation = Quaternion.AngleAxis(0, Vector3.up);      

            visualCars[i].gameObject.SetActive(i == dataStorage.gameData.currentCar.Value);
            visualCars[i].SetSkin(dataStorage.gameData.cars[i].currentSkin.Value);
        }

        // Whenever navigatedCar changes, only the car at that index stays active; a value past the
        // end of the list hides them all.
        navigatedCar.Subscribe(x => 
        {
            for (int i = 0; i < visualCars.Count; i++)
                visualCars[i].gameObject.SetActive(i == x);

        }).AddTo(disposables);
        
        navigatedCar.Value = dataStorage.gameData.currentCar.Value;

        //плавно скрываем затемнение
        GBNHZshow.Instance.UpdateButtonsState();
        dataStorage.SaveGame();
        dataStorage.FaderOn(false, fadeDuration);
        
        //подписка на изменения значения баланса
        foreach (Text txt in txtMoneyCounts)
        {
            dataStorage.gameData.money.SubscribeToText(txt).AddTo(disposables);        
        }

        //ожидание изменения значения баланса - сохраняемся в файл
        dataStorage.gameData.money.Throttle(TimeSpan.FromMilliseconds(1000)).Subscribe(_ => 
        {
            // Because of Throttle, this saves once money has stayed unchanged for 1 s, so a burst
            // of changes within that second causes a single save.
            dataStorage.SaveGame();
        }).AddTo(disposables);

        // goInShop is a one-shot request: it is cleared here, so the next menu load opens the main
        // menu unless the flag is set again.
        if (dataStorage.goInShop) {
            dataStorage.goInShop = false;
            SwitchMenuState(SceneMenuState.Shop, true);
        }
        else
            SwitchMenuState(SceneMenuState.MainMenu, true);
    }

    void Start()
    {
        Singleton<SoundMng>.Instance.PlayMusic(0);
    }


    //методы навигации
    public void StateMainMenu()
    {
        SwitchMenuState(SceneMenuState.MainMenu);
        Singleton<SoundMng>.Instance.PlaySound(SoundMng.SoundType.Click);
    }

    public void StateShop()
    {
        SwitchMenuState(SceneMenuState.Shop);
        Singleton<SoundMng>.Instance.PlaySound(SoundMng.SoundType.Click);
    }

    public void StateLevels()
    {
        SwitchMenuState(SceneMenuState.Levels);
        Singleton<SoundMng>.Instance.PlaySound(SoundMng.SoundType.Click);
    }

    
    /// <summary>
    /// замещение одной панели другой в меню
    /// </summary>
    /// <param name="newState">новых итератор состояния</param>
    /// <param name="immediate">немедленно?</param>
    private void SwitchMenuState(SceneMenuState newState, bool immediate = false)
    {
        // A panel counts as active when its GameObject is named exactly like the state, for
        // example "Shop"; immediate mode also sets the active flag, raycast blocking and alpha
        // directly.
        this.state = newState;

        foreach (CanvasGroup panel in panels)
        {
            bool isActivePanel = newState.ToString() == panel.gameObject.name;

            if (immediate)
            {
                panel.gameObject.SetActive(isActivePanel);
                panel.blocksRaycasts = isActivePanel;
                panel.alpha = isActivePanel ? 1 : 0;
            }
            else
            {
                // Each panel fades over half of fadeDuration (0.25 s); the panel being shown also
                // passes 0.25 s as the last HelpFade argument, while the others pass 0.
                StartCoroutine(
                    HelpFade.FadeCanvasGroup(
                        panel,
                        fadeDuration * 0.5f,
                        isActivePanel ? 1 : 0,
                        isActivePanel ? fadeDuration * 0.5f : 0)
                );
            }
        }
    }

    
    //попапы
    public void OpenPopupRateUs()
    {
        OpenPopup(popupRateUs);
        Singleton<SoundMng>.Instance.PlaySound(SoundMng.SoundType.Click);
    }

    public void OpenPopupExit()
    {
        panelPopupExit = OpenPopup(popupExit);
        Singleton<SoundMng>.Instance.PlaySound(SoundMng.SoundType.Click);
    }

    public void OpenPopupNoMoney()
    {
        OpenPopup(popupNoMoney);
        Singleton<SoundMng>.Instance.PlaySound(SoundMng.SoundType.Click);
    }
    
    public void OpenPopupLicense()
    {
        OpenPopup(popupLicense);
        Singleton<SoundMng>.Instance.PlaySound(SoundMng.SoundType.Click);
    }

    /// <summary>
    /// The copy is scaled to zero and parented to the persistent canvas with worldPositionStays
    /// false before Open is called; the prefab must carry a PanelPopup.
    /// </summary>
    PanelPopup OpenPopup(GameObject go)
    {
        GameObject panel = Instantiate(go);
        panel.SetActive(true);
        panel.transform.localScale = Vector3.zero;
        panel.transform.SetParent(SaverGameData.Instance.Canvas.transform, false);
        PanelPopup popup = panel.GetComponent<PanelPopup>();
        popup.Open();
        return popup;
    }

    /// <summary>
    /// The scene switch waits for the fade to opaque black. Then sounds stop, the music object is
    /// destroyed, and id both selects namesGameScene[id] and is stored as currentLocation, so that
    /// list must follow location order.
    /// </summary>
    public void LoadGame(int id)
    {
        SaverGameData.Instance.FaderOn(true, fadeDuration, () =>
        {
            SoundManager.StopAll();
            Destroy(Singleton<SoundMng>.Instance.gameObject);
            SaverGameData.Instance.currentLocation = id;
            LoadingManager.LoadScene(namesGameScene[id]); //грузим сцену по инденту локации
        });
    }

    /// <summary>
    /// money lives on the persistent SaverGameData, so without disposing, its subscriptions would
    /// outlive this scene's labels.
    /// </summary>
    private void OnDestroy()
    {
        //отпистываемся от рассылок
        disposables.Dispose();
    }
}
