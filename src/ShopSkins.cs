using DalveVan;
using System.Collections.Generic;
using UniRx;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Shop page for the current car's colour skins: one list item per skin, a detail panel for the
/// navigated skin, and buying or selecting through that panel's button.
/// </summary>
public class ShopSkins : MonoBehaviour
{
    public Transform shopItemsParent; // items tranform parent
    IntReactiveProperty currentSkin;

    List<SkinData> skinsData;
    List<ShopSkinsItem> shopSkinsItems;

    [Header("Navigated Item")]
    [SerializeField] Text navigateItem_nameText = default;
    [SerializeField] GameObject navigateItem_icoCoinImage = default;
    [SerializeField] Text navigateItem_priceTxt = default;
    [SerializeField] Text navigateItem_selectTxt = default;
    [SerializeField] Button navigateItem_button = default;
    [SerializeField] Sprite navigateItem_buttonSpriteNotSelect = default;
    [SerializeField] Sprite navigateItem_buttonSpriteSelect = default;

    GameData gameData;

    void Awake()
    {
        gameData = PersistentSingleton<SaverGameData>.Instance.gameData;

        // Both references are swapped whenever the current car changes, so every handler reads the
        // live car's skins; OnEnable resizes the item list built below to that car's skins.
        currentSkin = gameData.cars[gameData.currentCar.Value].currentSkin;
        skinsData = gameData.cars[gameData.currentCar.Value].skins;

        gameData.currentCar.Subscribe(_ =>
        {
            currentSkin = gameData.cars[gameData.currentCar.Value].currentSkin;
            skinsData = gameData.cars[gameData.currentCar.Value].skins;
        }).AddTo(Singleton<SceneMenuManager>.Instance.disposables);

        var item = shopItemsParent.GetComponentInChildren<ShopSkinsItem>();

        // With no template item or no skins, shopSkinsItems stays null and OnEnable would fail on
        // it.
        if (item == null || skinsData.Count < 1)
            return;

        // The existing child serves as item 0, so only Count - 1 copies are made; item i always
        // maps to skinsData[i].
        shopSkinsItems = new List<ShopSkinsItem>() { item };
        // instance skins by skinsData items
        for (int i = 1; i < skinsData.Count; i++)
        {
            var skinItem = Instantiate(item.gameObject, shopItemsParent).GetComponent<ShopSkinsItem>();
            shopSkinsItems.Add(skinItem);
        }
    }

    void OnEnable() // OnSelected view
    {
        // Cars can differ in their number of skins, so the list follows the current car's.
        while (shopSkinsItems.Count < skinsData.Count)
            shopSkinsItems.Add(Instantiate(shopSkinsItems[0].gameObject, shopItemsParent).GetComponent<ShopSkinsItem>());
        while (shopSkinsItems.Count > skinsData.Count)
        {
            Destroy(shopSkinsItems[shopSkinsItems.Count - 1].gameObject);
            shopSkinsItems.RemoveAt(shopSkinsItems.Count - 1);
        }

        for (int i = 0; i < shopSkinsItems.Count; i++)
            shopSkinsItems[i].Apply(i, skinsData[i], 0.05f * i);

        foreach (var shopItem in shopSkinsItems)
        {
            // OnEnable runs on every reopen, so old listeners are cleared to avoid stacking click
            // handlers.
            shopItem.btn.onClick.RemoveAllListeners();
            shopItem.btn.onClick.AddListener(() =>
            {
                Singleton<SoundMng>.Instance.PlaySound(SoundMng.SoundType.Click);
                OnNavigateItem(shopItem.id);
            });
        }

        // OnSelected item
        OnNavigateItem(currentSkin.Value);
        Select(currentSkin.Value);
    }

    void OnNavigateItem(int id)
    {
        var sceneMenu = Singleton<SceneMenuManager>.Instance;

        var btnImage = navigateItem_button.GetComponent<Image>();

        navigateItem_nameText.text = "SKIN: " + skinsData[id].name.ToUpper(); // name
        navigateItem_icoCoinImage.SetActive(!skinsData[id].isBought); // price image if it's not bought
        navigateItem_priceTxt.gameObject.SetActive(!skinsData[id].isBought); // price text if it's not bought
        navigateItem_priceTxt.text = skinsData[id].price + ""; // price
        navigateItem_selectTxt.gameObject.SetActive(skinsData[id].isBought); // select text if it's bought
        navigateItem_selectTxt.text = currentSkin.Value != id ? "SELECT" : "SELECTED"; // select or selected
        btnImage.sprite = !skinsData[id].isBought ? navigateItem_buttonSpriteNotSelect : navigateItem_buttonSpriteSelect; // select color if uses else use paint color
        navigateItem_button.interactable = currentSkin.Value != id; // Button if it's not current skin
        // Buying or selecting is only offered while the previewed car is the one being played,
        // since the skin data belongs to the current car.
        navigateItem_button.gameObject.SetActive(sceneMenu.navigatedCar.Value == gameData.currentCar.Value); // show button if navigated car is current car

        sceneMenu.visualCars[sceneMenu.navigatedCar.Value].SetSkin(id); // Set skin to current navigated car

        // Rebinding per navigation keeps the captured id matching the skin on display.
        navigateItem_button.onClick.RemoveAllListeners();
        navigateItem_button.onClick.AddListener(() =>
        {
            if (!skinsData[id].isBought) // buy it
                Buy(id);
            else if (currentSkin.Value != id) // select it
            {
                Singleton<SoundMng>.Instance.PlaySound(SoundMng.SoundType.Click);
                Select(id);
            }
        });
    }

    void Select(int id)
    {
        for (int i = 0; i < shopSkinsItems.Count; i++)
        {
            if (i == id)
                shopSkinsItems[i].State = ShopSkinsItem.ItemState.selected; // is selected

            else
            {
                if (skinsData[i].isBought)
                    shopSkinsItems[i].State = ShopSkinsItem.ItemState.bought; // is bought

                else
                    shopSkinsItems[i].State = ShopSkinsItem.ItemState.notBought; // no bought
            }

        }

        // A negative id still repaints the items but leaves the stored skin unchanged.
        if (id >= 0)
            currentSkin.Value = id;

        OnNavigateItem(id);
        // Apply resets the texts and colours only; the states set above stay as they are.
        RefreshView();
    }

    public void RefreshView()
    {
        foreach (var item in shopSkinsItems.Enumerated())
        {
            item.item.Apply(item.index, skinsData[item.index]);
        }
    }

    bool Buy(int id)
    {
        var gameData = PersistentSingleton<SaverGameData>.Instance.gameData;

        // Refuses when coins are short, e.g. 90 coins against a price of 100 opens the no-money
        // popup and changes nothing.
        if (gameData.money.Value < skinsData[id].price)
        {
            Singleton<SceneMenuManager>.Instance.OpenPopupNoMoney();
            return false;
        }

        gameData.money.Value -= skinsData[id].price;
        gameData.multiplierReward++;
        skinsData[id].isBought = true;
        // A purchase also equips the skin at once.
        currentSkin.Value = id;

        Singleton<SoundMng>.Instance.PlaySound(SoundMng.SoundType.Buy);

        LANRIDORFlurry.Instance.pSetEventKeyVal(flurryPrefix, gameData.cars[gameData.currentCar.Value].name + " skin " + skinsData[id].name);

        // Free skins never trigger this call, and neither does an empty key.
        if(skinsData[id].price > 0 && gbnhzshowOnBuy != string.Empty) GBNHZshow.Instance.Show(gbnhzshowOnBuy);

        OnNavigateItem(id);
        // Select repaints the panel itself as well, so the panel is refreshed twice.
        Select(id);

        return true;
    }

    void OnDisable() // When change category
    {
        // SetSkin navigated car in scene to current car skin
        if (!SaveGameFree.Saver.IsGameSaved(SaverGameData.fileName))
            return;

        var carId = Singleton<SceneMenuManager>.Instance.navigatedCar.Value;
        // Restores the equipped skin on the previewed car, undoing an unbought preview when the
        // player leaves this category.
        Singleton<SceneMenuManager>.Instance.visualCars[carId].SetSkin(PersistentSingleton<SaverGameData>.Instance.gameData.cars[carId].currentSkin.Value);
    }

    public string flurryPrefix = "Buy REPLACE_ME";
    public string gbnhzshowOnBuy = "buyitem";
}
