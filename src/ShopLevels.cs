/*
 * Builds the level-selection list: one LevelItem per location, cloned from a template child.
 * Clicking an item opens its level if it is bought, and tries to buy it otherwise. Buy checks the
 * money, marks the location bought, updates the item's state and deducts the price.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using UniRx;

public class ShopLevels : MonoBehaviour
{
    public Transform shopItemsParent;

    private IntReactiveProperty currentLocation;
    private List<LocationData> locationsData;
    [SerializeField]
    private List<Sprite> spritesLevels;
    private List<LevelItem> levelItems;

    [SerializeField]
    private Text nameCar;

    public string flurryPrefix = "Buy REPLACE_ME";
    public string gbnhzshowOnBuy = "buyitem";

    private void OnEnable()
    {
        SaverGameData saverGameData = PersistentSingleton<SaverGameData>.Instance;

        // Refreshed on every enable, so the header shows the car in use, in upper case.
        nameCar.text = saverGameData.gameData.cars[saverGameData.gameData.currentCar.Value].name.ToUpper();
    }

    private void Awake()
    {
        locationsData = PersistentSingleton<SaverGameData>.Instance.gameData.locations;

        // The existing child LevelItem serves both as the first entry and as the template for the
        // rest.
        LevelItem shopItemPrefab = shopItemsParent.GetComponentInChildren<LevelItem>();
        // With no template or no locations, the list stays unbuilt and no buttons are wired.
        if (shopItemPrefab == false || locationsData.Count < 1)
        {
            return;
        }

        levelItems = new List<LevelItem>() { shopItemPrefab };

        // Starts at 1 because the template already stands for location 0; four locations give the
        // template plus three clones.
        for (int i = 1; i < locationsData.Count; i++)
        {
            GameObject shopItemObject = Instantiate(shopItemPrefab.gameObject, shopItemsParent);
            LevelItem shopItem = shopItemObject.GetComponent<LevelItem>();
            levelItems.Add(shopItem);
        }
        for (int i = 0; i < levelItems.Count; i++)
        {
            // spritesLevels is indexed alongside the locations, so it needs at least as many
            // sprites; each item pops in 0.05 s after the previous one, so item 3 starts after
            // 0.15 s.
            levelItems[i].Apply(i, locationsData[i], spritesLevels[i], 0.05f * i);
        }

        foreach (LevelItem levelItem in levelItems)
        {
            // foreach gives each handler its own levelItem, so each button acts on its own entry
            // and id.
            levelItem.btn.onClick.AddListener(() =>
            {
                if (levelItem.State == LevelItem.ItemState.bought)
                {
                    Singleton<SoundMng>.Instance.PlaySound(SoundMng.SoundType.Click);
                    Singleton<SceneMenuManager>.Instance.LoadGame(levelItem.id);
                }
                else
                {
                    Buy(levelItem.id);
                }
            });
        }
    }

    void Buy(int id)
    {
        GameData gameData = PersistentSingleton<SaverGameData>.Instance.gameData;

        // A purchase is refused before any state changes if there is not enough money.
        if (gameData.money.Value < locationsData[id].price)
        {
            Singleton<SceneMenuManager>.Instance.OpenPopupNoMoney();
            return;
        }

        locationsData[id].isBought = true;

        levelItems[id].State = LevelItem.ItemState.bought;

        gameData.money.Value -= locationsData[id].price;
        gameData.multiplierReward++;

        Singleton<SoundMng>.Instance.PlaySound(SoundMng.SoundType.Buy);
        LANRIDORFlurry.Instance.pSetEventKeyVal(flurryPrefix, locationsData[id].name);
        if(gbnhzshowOnBuy != string.Empty)
            GBNHZshow.Instance.Show(gbnhzshowOnBuy);
    }
}
