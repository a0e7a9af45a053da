// The Start, Loading and Menu scenes as the project's scenes hold them (blank placeholder art).
using System.Collections.Generic;
using System.Linq;
using LANRIDOR.ProjectWT;
using UnityEngine;
using UnityEngine.UI;
using static Build;

static partial class Scenes
{
    // Locations of the shipped config: one game scene each.
    public static int LocationCount()
    {
        // The same sheet and row lookup as ConfigString, repeated here. Host.Setup's loop calls
        // this on every condition test, so the sheet is read and parsed once per location plus
        // one.
        string json = LANRIDORCloud.ReadSheet<SaverGameData.ConfigVarsString>("battle", "stringVars")
                                   .First(x => x.name == "locations").value;
        return JsonUtility.FromJson<SaverGameData.ConfigLocations>(json).names.Count;
    }

    // The sound manager as the menu and game scenes hold it: the four sounds, the menu's music and each arena's.
    static void Sound(int locations)
    {
        GameObject sound = Go("SoundMng");
        SoundMng soundMng = sound.AddComponent<SoundMng>();
        // Sound effects and music get separate AudioSources as children of SoundMng.
        soundMng.soundAudioSource = Go("Sound", sound.transform).AddComponent<AudioSource>();
        soundMng.musicAudioSource = Go("Music", sound.transform).AddComponent<AudioSource>();
        Set(soundMng, "soundClick", Clip("Click"));
        Set(soundMng, "soundBuy", Clip("Buy"));
        Set(soundMng, "soundBoom", Clip("Boom"));
        Set(soundMng, "soundEndRace", Clip("EndRace"));
        // The music list puts the menu track at index 0 and arena i at index i + 1. For example,
        // two locations give [MusicMenu, MusicArena0, MusicArena1]. Build.Set copies the
        // concatenated query into the field's list or array type when it is one.
        Set(soundMng, "musicTheme", new[] { Clip("MusicMenu") }.Concat(Enumerable.Range(0, locations).Select(i => Clip("MusicArena" + i))));
    }

    public static void Start()
    {
        GameObject canvas = Go("Canvas");
        canvas.AddComponent<Canvas>();
        Image("Fader", canvas.transform);
        SaverGameData saver = canvas.AddComponent<SaverGameData>();
        // "battle" is the same document id that LocationCount and ConfigString pass to ReadSheet.
        saver.cloudDocumentID = "battle";

        Go("GBNHZinit").AddComponent<GBNHZinit>();

        // The loading indicator is a prefab handed to StartScreen, not an object of the scene.
        GameObject indicator = EngineLoop.CreatePrefab("LoadingIndicator");
        Text("txtLoading", indicator.transform, "LOADING...");
        StartScreen start = Go("StartScreen").AddComponent<StartScreen>();
        // "Menu" must match the name Host.Setup registered for the menu builder.
        Set(start, "loadScene", "Menu");
        Set(start, "loadingIndicator", indicator);
    }

    public static void Loading()
    {
        GameObject canvas = Go("Canvas");
        canvas.AddComponent<Canvas>();
        GameObject bar = Go("LoadingProgressBar", canvas.transform);
        bar.AddComponent<Image>();
        LoadingManager loading = Go("LoadingManager").AddComponent<LoadingManager>();
        // The progress bar's CanvasGroup, not its Image, is what LoadingManager receives.
        loading.LoadingProgressBar = bar.AddComponent<CanvasGroup>();
        // NameScene sits on the same object as the scene name text.
        Text("txtSceneName", canvas.transform).gameObject.AddComponent<NameScene>();
    }

    public static void Menu()
    {
        // The cars, skins and the location count for sound and levels come from the saved data
        // reached through SaverGameData.Instance, while the game scene names below come from the
        // config's LocationCount.
        GameData data = SaverGameData.Instance.gameData;

        // The manager comes first: its Awake shows the car and sets the panels before theirs.
        SceneMenuManager menu = Go("SceneMenuManager").AddComponent<SceneMenuManager>();
        Set(menu, "pointCars", Go("PointCars").transform);
        // One visual car prefab per saved car, in the saved list's order.
        menu.visualCars = data.cars.Select(VisualCar).ToList();
        // The names match those Host.Setup registers, Game_0 … Game_(n-1), because both use
        // LocationCount.
        Set(menu, "namesGameScene", Enumerable.Range(0, LocationCount()).Select(i => "Game_" + i));
        menu.popupRateUs = Popup("RateUs", "RATE US", false);
        menu.popupNoMoney = Popup("NoMoney", "NOT ENOUGH MONEY", false);
        menu.popupLicense = Popup("License", "LICENSE", false);
        // Only the Exit popup gets a quit button; the other three have just a close button.
        menu.popupExit = Popup("Exit", "EXIT THE GAME?", true);

        Sound(data.locations.Count);

        GameObject canvas = Go("Canvas");
        canvas.AddComponent<Canvas>();
        var panels = new List<CanvasGroup>();
        var money = new List<Text>();

        // Main menu.
        Transform main = Panel("MainMenu", canvas.transform, panels);
        // Each panel contributes one money text; all three are handed over together at the end.
        money.Add(Text("txtMoneyMain", main));
        Button("btnPlay", main, menu.StateLevels);
        Button("btnShop", main, menu.StateShop);
        Button("btnRateUs", main, menu.OpenPopupRateUs);
        Button("btnLicense", main, menu.OpenPopupLicense);
        Button("btnExit", main, menu.OpenPopupExit);

        // Shop: the car browser, then tabs over the upgrades, skins and item pages.
        Transform shop = Panel("Shop", canvas.transform, panels);
        money.Add(Text("txtMoneyShop", shop));
        Button("btnShopBack", shop, menu.StateMainMenu);
        Button("btnShopCoins", shop, menu.OpenPopupNoMoney);
        ShopCarsPart(shop);
        Transform tabs = Go("Tabs", shop).transform;
        Transform upgrades = Go("Upgrades", shop).transform;
        Transform skins = Go("Skins", shop).transform;
        Transform items = Go("Items", shop).transform;
        TabbedPages tabbed = tabs.gameObject.AddComponent<TabbedPages>();
        tabbed.tabOn = Sprite("TabOn");
        tabbed.tabOff = Sprite("TabOff");
        // Each page pairs its tab button with the page object it shows, in the order upgrades,
        // skins, items.
        tabbed.pages = new List<TabbedPages.Page>
        {
            new TabbedPages.Page { tab = Button("tabUpgrades", tabs), page = upgrades.gameObject },
            new TabbedPages.Page { tab = Button("tabSkins", tabs), page = skins.gameObject },
            new TabbedPages.Page { tab = Button("tabItems", tabs), page = items.gameObject },
        };
        UpgradesPart(upgrades);
        SkinsPart(skins);
        // ItemsPart gets the saved car count and makes one sprite per car for the item shop.
        ItemsPart(items, data.cars.Count);

        // Levels.
        Transform levels = Panel("Levels", canvas.transform, panels);
        money.Add(Text("txtMoneyLevels", levels));
        Button("btnLevelsBack", levels, menu.StateMainMenu);
        LevelsPart(levels, data.locations.Count);

        // The panel list is handed over only after all three panels are built. When its type
        // already matches the field, Build.Set stores this same list rather than a copy.
        Set(menu, "panels", panels);
        menu.txtMoneyCounts = money;
    }

    static Transform Panel(string name, Transform parent, List<CanvasGroup> panels)
    {
        GameObject go = Go(name, parent);
        // The CanvasGroup is created on the panel and collected into the caller's list; the
        // transform is returned for adding children.
        panels.Add(go.AddComponent<CanvasGroup>());
        return go.transform;
    }

    // A car of the menu: a body renderer whose first material is the skin, one material per skin.
    static ChangerSkinCar VisualCar(CarData car)
    {
        GameObject root = EngineLoop.CreatePrefab("Car_" + car.name);
        Renderer body = Go("Body", root.transform).AddComponent<Renderer>();
        body.sharedMaterials = new[] { Material("Body") };
        ChangerSkinCar changer = root.AddComponent<ChangerSkinCar>();
        // One skin material per skin entry of the saved car, named from the skin's name. The
        // single Body material is the only renderer slot given to the changer.
        Set(changer, "skins", car.skins.Select(s => Material("Skin_" + s.name)));
        Set(changer, "whereChangeSkin", new[] { body });
        return changer;
    }

    // A popup prefab: PanelPopup with its Animator, a title and a close button (Exit: also a quit button).
    static GameObject Popup(string name, string title, bool quit)
    {
        GameObject root = EngineLoop.CreatePrefab("Popup" + name);
        Text("txt" + name + "Title", root.transform, title);
        Button close = Button("btn" + name + "Close", root.transform);
        // quitButton stays null unless quit is set, and the Wire call below is guarded by the same
        // flag.
        Button quitButton = quit ? Button("btn" + name + "Quit", root.transform) : null;
        root.AddComponent<Animator>();
        PanelPopup popup = root.AddComponent<PanelPopup>();
        Wire(close, popup, "Close");
        if (quit) Wire(quitButton, popup, "CloseApplication");
        return root;
    }

    static void ShopCarsPart(Transform shop)
    {
        GameObject go = Go("Cars", shop);
        Button prev = Button("btnCarPrev", go.transform);
        Button next = Button("btnCarNext", go.transform);
        Text name = Text("txtCarName", go.transform);
        GameObject coin = Image("icoCarCoin", go.transform).gameObject;
        Text price = Text("txtCarPrice", go.transform);
        Button buy = Button("btnCarBuy", go.transform);
        // The select text is a child of the buy button, not of the Cars object.
        Text select = Text("txtCarSelect", buy.transform);
        ShopCars cars = go.AddComponent<ShopCars>();
        Set(cars, "btnPrev", prev);
        Set(cars, "btnNext", next);
        Set(cars, "navigateItem_nameText", name);
        Set(cars, "navigateItem_icoCoinImage", coin);
        Set(cars, "navigateItem_priceTxt", price);
        Set(cars, "navigateItem_selectTxt", select);
        Set(cars, "navigateItem_button", buy);
        Set(cars, "navigateItem_buttonSpriteNotSelect", Sprite("BtnBuy"));
        Set(cars, "navigateItem_buttonSpriteSelect", Sprite("BtnSelect"));
    }

    static void UpgradesPart(Transform page)
    {
        ShopCarsParams shop = page.gameObject.AddComponent<ShopCarsParams>();
        // Five upgrade rows, each set on the shop by field name, followed by the missile purchase
        // item.
        Set(shop, "turelDamage", Row(page, "TurelDamage", "TURRET DAMAGE"));
        Set(shop, "turelRechargeSpeed", Row(page, "TurelRecharge", "TURRET RECHARGE"));
        Set(shop, "missileDamage", Row(page, "MissileDamage", "MISSILE DAMAGE"));
        Set(shop, "missileRechargeSpeed", Row(page, "MissileRecharge", "MISSILE RECHARGE"));
        Set(shop, "health", Row(page, "Health", "HEALTH"));

        GameObject go = Go("Missiles", page);
        MissilesItem missiles = go.AddComponent<MissilesItem>();
        missiles.amount = Text("txtMissiles", go.transform);
        missiles.coastTxt = Text("txtCostMissile", go.transform);
        missiles.buttonAdd = Button("btnBuyMissile", go.transform);
        Set(shop, "missiles", missiles);
    }

    // One upgrade row: a label, a Bar of 8 tiles (each filled tile shows a "#" text), the price and the buy button.
    static ParamsItem Row(Transform page, string name, string label)
    {
        GameObject go = Go("Row" + name, page);
        Text("lbl" + name, go.transform, label);
        GameObject barGo = Go("Bar", go.transform);
        Image tile = Image("Tile", barGo.transform);
        Image on = Image("On", tile.transform);
        Text("lvl" + name, on.transform, "#");
        Bar bar = barGo.AddComponent<Bar>();
        // The bar gets one tile with an "On" child as startBarTile and onTiles, plus the two tile
        // sprites.
        bar.total = 8;
        bar.startBarTile = tile;
        bar.onTiles = on;
        bar.availableSprite = Sprite("TileAvailable");
        bar.unavailableSprite = Sprite("TileUnavailable");
        Text cost = Text("txtCost" + name, go.transform);
        Button add = Button("btnUp" + name, go.transform);
        ParamsItem item = go.AddComponent<ParamsItem>();
        Set(item, "bar", bar);
        Set(item, "coastTxt", cost);
        item.buttonAdd = add;
        return item;
    }

    static void SkinsPart(Transform page)
    {
        Transform list = Go("SkinList", page).transform;
        // One skin item object is built under SkinList, and that list is given to the shop as
        // shopItemsParent.
        GameObject go = Go("Skin", list);
        go.AddComponent<Image>();
        ShopSkinsItem item = go.AddComponent<ShopSkinsItem>();
        item.titleTxt = Text("txtSkinName", go.transform);
        item.costTxt = Text("txtSkinCost", go.transform);
        item.coinObject = Image("icoSkinCoin", go.transform).gameObject;
        item.selectTxt = Text("txtSkinSelect", go.transform);
        item.previewImg = Image("imgSkin", go.transform);
        item.btn = Button("btnSkin", go.transform);
        Set(item, "onSprite", Sprite("ItemOn"));
        Set(item, "offSprite", Sprite("ItemOff"));

        Text name = Text("txtSkinNavName", page);
        GameObject coin = Image("icoSkinNavCoin", page).gameObject;
        Text price = Text("txtSkinNavPrice", page);
        Button buy = Button("btnSkinBuy", page);
        Text select = Text("txtSkinNavSelect", buy.transform);
        ShopSkins shop = page.gameObject.AddComponent<ShopSkins>();
        // The navigation fields show the chosen skin's name, price, coin icon and buy or select
        // state on the page itself.
        shop.shopItemsParent = list;
        Set(shop, "navigateItem_nameText", name);
        Set(shop, "navigateItem_icoCoinImage", coin);
        Set(shop, "navigateItem_priceTxt", price);
        Set(shop, "navigateItem_selectTxt", select);
        Set(shop, "navigateItem_button", buy);
        Set(shop, "navigateItem_buttonSpriteNotSelect", Sprite("BtnBuy"));
        Set(shop, "navigateItem_buttonSpriteSelect", Sprite("BtnSelect"));
    }

    static void ItemsPart(Transform page, int cars)
    {
        Transform list = Go("ItemList", page).transform;
        GameObject go = Go("Item", list);
        go.AddComponent<Image>();
        ShopItem item = go.AddComponent<ShopItem>();
        item.titleTxt = Text("txtItemName", go.transform);
        item.descriptionTxt = Text("txtItemDesc", go.transform);
        item.costTxt = Text("txtItemCost", go.transform);
        item.coinObject = Image("icoItemCoin", go.transform).gameObject;
        item.selectTxt = Text("txtItemSelect", go.transform);
        item.previewImg = Image("imgItem", go.transform);
        item.btn = Button("btnItem", go.transform);
        Set(item, "onSprite", Sprite("ItemOn"));
        Set(item, "offSprite", Sprite("ItemOff"));

        Transform preview = Go("ItemPreview", page).transform;
        Image image = Image("imgItemNav", preview);
        Text name = Text("txtItemNavName", page);
        Text description = Text("txtItemNavDesc", page);
        GameObject coin = Image("icoItemNavCoin", page).gameObject;
        Text price = Text("txtItemNavPrice", page);
        Button buy = Button("btnItemBuy", page);
        Text select = Text("txtItemNavSelect", buy.transform);
        ShopWithItems shop = page.gameObject.AddComponent<ShopWithItems>();
        shop.shopItemsParent = list;
        // One sprite per saved car, named Car0 … Car(n-1) by index.
        shop.itemsDataSprite = Enumerable.Range(0, cars).Select(i => Sprite("Car" + i)).ToList();
        Set(shop, "navigateItem_image", image);
        Set(shop, "navigateItem_nameText", name);
        Set(shop, "navigateItem_descriptionTxt", description);
        Set(shop, "navigateItem_icoImage", coin);
        Set(shop, "navigateItem_priceTxt", price);
        Set(shop, "navigateItem_selectTxt", select);
        Set(shop, "navigateItem_button", buy);
        Set(shop, "navigateItem_buttonSpriteBuy", Sprite("BtnBuy"));
        Set(shop, "navigateItem_buttonSpriteSelect", Sprite("BtnSelect"));
        // The callback is created only when the shop has none, so an existing ShopCallback keeps
        // its listeners and gains this logger. It logs the selected item's index.
        if (shop.onSelectItem == null) shop.onSelectItem = new ShopCallback();
        shop.onSelectItem.AddListener(i => Debug.Log("Item shop: selected item " + i));
    }

    static void LevelsPart(Transform panel, int locations)
    {
        Text car = Text("txtLevelsCar", panel);
        Transform list = Go("LevelList", panel).transform;
        GameObject go = Go("Level", list);
        LevelItem item = go.AddComponent<LevelItem>();
        item.titleTxt = Text("txtLevelName", go.transform);
        item.costTxt = Text("txtLevelCost", go.transform);
        item.coinObject = Image("icoLevelCoin", go.transform).gameObject;
        // The level's select text starts as "PLAY" instead of empty.
        item.selectTxt = Text("txtLevelSelect", go.transform, "PLAY");
        item.previewImg = Image("imgLevel", go.transform);
        item.btn = Button("btnLevel", go.transform);
        Set(item, "onSprite", Sprite("LevelOn"));
        Set(item, "offSprite", Sprite("LevelOff"));

        ShopLevels shop = panel.gameObject.AddComponent<ShopLevels>();
        shop.shopItemsParent = list;
        // One level sprite per saved location, named Level0 … Level(n-1). nameCar receives the
        // panel's txtLevelsCar text.
        Set(shop, "spritesLevels", Enumerable.Range(0, locations).Select(i => Sprite("Level" + i)));
        Set(shop, "nameCar", car);
    }
}
