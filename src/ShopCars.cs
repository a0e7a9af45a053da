/*
 * Runs a car shop page. A navigated-car index held by SceneMenuManager picks which CarData entry
 * from the persistent game data is shown, and each change reloads carData and redraws the name,
 * price, bought state and action button. The prev and next buttons step that index and wrap around
 * at both ends of the car list. On each redraw the action button is rewired: it buys the shown car
 * if it is not owned, or makes it the current car if it is. On disable, the navigated index is
 * reset to the current car.
 */
using UnityEngine;
using UniRx;
using UnityEngine.UI;
using System;
using System.Xml.Serialization;
using SaveGameFree.Example;
using SaveGameFree;
using SaveGameFree.Types;

public class ShopCars : MonoBehaviour
{
    CarData carData;

    [Header("Navigated Buttons")]
    [SerializeField] Button btnPrev;
    [SerializeField] Button btnNext;

    [Header("Navigated Item")]
    [SerializeField] Text navigateItem_nameText;
    [SerializeField] GameObject navigateItem_icoCoinImage;
    [SerializeField] Text navigateItem_priceTxt;
    [SerializeField] Text navigateItem_selectTxt;
    [SerializeField] Button navigateItem_button;
    [SerializeField] Sprite navigateItem_buttonSpriteNotSelect;
    [SerializeField] Sprite navigateItem_buttonSpriteSelect;

    public string flurryPrefix = "Buy REPLACE_ME";
    public string gbnhzshowOnBuy = "buyitem";

    void Awake()
    {
        // The subscription is added to the menu manager's disposables, not tied to this component;
        // carData is set before RefreshView because the view reads it.
        SceneMenuManager.Instance.navigatedCar.Subscribe(x =>
        {
             carData = PersistentSingleton<SaverGameData>.Instance.gameData.cars[x];
             RefreshView();
        }).AddTo(SceneMenuManager.Instance.disposables);
     
        btnPrev.onClick.AddListener(() => 
        {
            SoundMng.Instance.PlaySound(SoundMng.SoundType.Click);
            // Wraps backwards, e.g. with 5 cars index 0 becomes 4, any other index decrements.
            SceneMenuManager.Instance.navigatedCar.Value = SceneMenuManager.Instance.navigatedCar.Value != 0 ? SceneMenuManager.Instance.navigatedCar.Value - 1 : PersistentSingleton<SaverGameData>.Instance.gameData.cars.Count - 1; 
        });

        btnNext.onClick.AddListener(() =>
        {
            SoundMng.Instance.PlaySound(SoundMng.SoundType.Click);
            // Wraps forwards, e.g. with 5 cars index 4 becomes 0 because 4 + 1 equals Count.
            SceneMenuManager.Instance.navigatedCar.Value = SceneMenuManager.Instance.navigatedCar.Value + 1 != PersistentSingleton<SaverGameData>.Instance.gameData.cars.Count ? SceneMenuManager.Instance.navigatedCar.Value + 1 : 0;
        });
    }
    
    void RefreshView()
    {
        var navigatedCar = SceneMenuManager.Instance.navigatedCar;
        var currentCar = PersistentSingleton<SaverGameData>.Instance.gameData.currentCar;

        navigateItem_nameText.text = carData.name.ToUpper();
        navigateItem_icoCoinImage.SetActive(!carData.isBought);
        navigateItem_priceTxt.gameObject.SetActive(!carData.isBought);
        navigateItem_priceTxt.text = carData.price.ToString();
        navigateItem_selectTxt.gameObject.SetActive(carData.isBought);
        // Only visible for bought cars; compares the current car index with the shown index.
        navigateItem_selectTxt.text = currentCar.Value != navigatedCar.Value ? "SELECT" : "SELECTED";

        Image image = navigateItem_button.GetComponent<Image>();
        image.sprite = carData.isBought ? navigateItem_buttonSpriteSelect : navigateItem_buttonSpriteNotSelect;
        navigateItem_button.interactable = !(currentCar.Value == navigatedCar.Value);

        // Clearing first keeps a single handler per button, otherwise every refresh would add
        // another and one click would run them all.
        navigateItem_button.onClick.RemoveAllListeners();
        navigateItem_button.onClick.AddListener(() =>
        {
            if (!carData.isBought)
            {
                // The bool result is ignored; a failed purchase only opens the no-money popup.
                Buy(navigatedCar.Value);
            }
            else
            {
                if (currentCar.Value != navigatedCar.Value)
                {
                    SoundMng.Instance.PlaySound(SoundMng.SoundType.Click);

                    Select(navigatedCar.Value);
                }
            }
        });
    }
    void Select(int id)
    {
        PersistentSingleton<SaverGameData>.Instance.gameData.currentCar.Value = id;
        RefreshView();
    }

    /// <summary>
    /// E.g. money 300 and price 500 returns false with nothing changed; money 800 leaves 300, marks
    /// the car bought and selects it.
    /// </summary>
    bool Buy(int id)
    {
        var m_gameData = PersistentSingleton<SaverGameData>.Instance.gameData;
        var m_manager = SceneMenuManager.Instance;

        if (m_gameData.money.Value < carData.price)
        {
            m_manager.OpenPopupNoMoney();

            return false;
        }
        else
        {
            SoundMng.Instance.PlaySound(SoundMng.SoundType.Buy);

            m_gameData.money.Value -= carData.price;
            carData.isBought = true;

            // Select sets the same value again and then redraws the view.
            m_gameData.currentCar.Value = id;

            Select(id);
      
             m_gameData.multiplierReward += 1;

            // Flurry
            LANRIDORFlurry.Instance.pSetEventKeyVal(flurryPrefix,carData.name);

            // An empty event name skips the show call.
            if (gbnhzshowOnBuy != string.Empty)
            {
                GBNHZshow.Instance.Show(gbnhzshowOnBuy);
            }

            return true;
        }
    }
    void OnDisable()
    {
        // Without a saved game file the navigated index is left as is.
        if (!SaveGameFree.Saver.IsGameSaved(SaverGameData.fileName)) return;

        var navigatedCar = SceneMenuManager.Instance.navigatedCar;
        var currentCar = PersistentSingleton<SaverGameData>.Instance.gameData.currentCar;

        if (navigatedCar.Value != currentCar.Value)
            navigatedCar.Value = currentCar.Value;
    }
}
