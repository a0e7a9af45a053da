// The start, the menu and its shops, driven through the host's scenes as a user would.
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class MenuTests
{
    /// <summary>
    /// Returns the name of the first shared material on the first Renderer found under the visual
    /// car at index car; the tests expect "Skin_" plus the skin name, so this name follows
    /// whichever skin the menu model currently wears.
    /// </summary>
    static string Skin(int car)
    {
        return SceneMenuManager.Instance.visualCars[car].GetComponentInChildren<Renderer>().sharedMaterials[0].name;
    }

    // The first start writes the save from the config, Loading fills its bar, the Menu opens; the next start loads it.
    [Fact]
    public void StartAndSave()
    {
        H.Start();
        H.Step(0.02f);
        Assert.Equal("Start", H.Scene);
        H.Until(() => H.Scene == "Loading", 10);
        Image bar = GameObject.Find("LoadingProgressBar").GetComponent<Image>();
        Text names = GameObject.Find("txtSceneName").GetComponent<Text>();
        // The lambda below overwrites fill and shown on each check while Loading is still the
        // scene, so once the scene changes they hold the last values seen in Loading.
        float fill = 0;
        string shown = null;
        H.Until(() =>
        {
            // Returning true as soon as the scene is no longer Loading ends the wait; the values
            // captured on earlier checks are kept.
            if (H.Scene != "Loading") return true;
            fill = bar.fillAmount;
            shown = names.text;
            return false;
        }, 5);
        // A fill of exactly 1 proves the bar reached full before the scene switched, not just that
        // it moved.
        Assert.Equal(1f, fill);
        Assert.Equal("Loading Loading Menu", shown);
        Assert.Equal("Menu", H.Scene);

        // The save is read back from the file rather than from H.Data, so these checks cover what
        // the first start actually wrote to disk.
        GameData saved = JsonUtility.FromJson<GameData>(File.ReadAllText(Path.Combine(H.Dir, "gameData.json")));
        // Expected values of the default config: two cars, the Buggy free and the Jeep at 1000,
        // the Jeep with four skins, two locations, and a last upgrade price of 100.
        Assert.Equal(new[] { "Buggy", "Jeep" }, saved.cars.Select(c => c.name));
        Assert.Equal(new[] { 0, 1000 }, saved.cars.Select(c => c.price));
        Assert.Equal(new[] { "white", "green", "blue", "red" }, saved.cars[1].skins.Select(s => s.name));
        Assert.Equal(new[] { "Desert", "City" }, saved.locations.Select(l => l.name));
        Assert.Equal(100, SaverGameData.Instance.dataUpgradesPrice.Last());

        // The money is changed after the first start. Finding 321 after the second start on the
        // same directory shows the change reached the save and that this start loaded the save
        // instead of building a new one from the config.
        H.Data.money.Value = 321;
        H.Step(1.5f);
        H.Menu(H.Dir);
        Assert.Equal(321, H.Data.money.Value);
    }

    // The current car and skin, the balance, panel switches, popups over a dimmed background, Exit quits.
    [Fact]
    public void Menu()
    {
        H.Menu();
        SceneMenuManager menu = SceneMenuManager.Instance;
        // At first start the Buggy, index 0, is the current car and only its model is active,
        // wearing the white skin.
        Assert.True(menu.visualCars[0].gameObject.activeSelf);
        Assert.False(menu.visualCars[1].gameObject.activeSelf);
        Assert.Equal("Skin_white", Skin(0));
        // No click follows this assignment, so every money label must update from the value change
        // itself.
        H.Data.money.Value = 777;
        Assert.All(menu.txtMoneyCounts, t => Assert.Equal("777", t.text));
        Assert.Contains("txtMoneyMain: 777", H.Shown());

        // The shop shows its own balance label and hides the Play button while it is open.
        H.Click("btnShop");
        Assert.Contains("txtMoneyShop: 777", H.Shown());
        Assert.DoesNotContain("[btnPlay]", H.Shown());
        // With 777 in hand the coins button still opens the not-enough-money popup, which has to
        // be closed before Back is pressed.
        H.Click("btnShopCoins");
        Assert.Contains("txtNoMoneyTitle: NOT ENOUGH MONEY", H.Shown());
        H.Click("btnNoMoneyClose");
        H.Click("btnShopBack");
        H.Click("btnPlay");
        Assert.Contains("txtMoneyLevels: 777", H.Shown());
        H.Click("btnLevelsBack");

        // Each popup is opened, checked over the dimmed background, then closed. Exit is left open
        // so that its quit button can be pressed after the loop.
        foreach (string name in new[] { "RateUs", "License", "Exit" })
        {
            H.Click("btn" + name);
            Assert.Contains(H.Shown(), l => l.StartsWith("txt" + name + "Title"));
            // The background is looked up again on each pass because closing a popup removes it.
            GameObject dim = GameObject.Find("PopupBackground");
            Assert.Equal(1f, dim.GetComponent<Image>().canvasRenderer.GetAlpha());
            if (name == "Exit") break;
            H.Click("btn" + name + "Close");
            Assert.DoesNotContain(H.Shown(), l => l.StartsWith("txt" + name + "Title"));
            // Unity's overloaded == treats a destroyed object as null, so this passes only when
            // closing the popup destroys the background rather than hiding it.
            Assert.True(dim == null);
        }
        // Opening the Exit popup must not request quitting; only its quit button does.
        Assert.False(EngineLoop.QuitRequested);
        H.Click("btnExitQuit");
        Assert.True(EngineLoop.QuitRequested);
    }

    // The car shop browses with wrap-around, buys, selects, and shows the selected car again on leaving.
    [Fact]
    public void CarShop()
    {
        H.Menu();
        // 1500 covers the Jeep's price of 1000 and leaves 500, which later checks use to tell a
        // paid purchase from a free select.
        H.Data.money.Value = 1500;
        H.Click("btnShop");
        Assert.Contains("txtCarName: BUGGY", H.Shown());
        Assert.Contains("txtCarSelect: SELECTED", H.Shown());
        // The owned, selected Buggy shows SELECTED, and its buy button is disabled.
        Assert.Contains("[btnCarBuy] disabled", H.Shown());
        // Prev from the first car wraps to the last, the Jeep, and browsing swaps the menu model
        // to that car.
        H.Click("btnCarPrev");
        Assert.Contains("txtCarName: JEEP", H.Shown());
        Assert.Contains("txtCarPrice: 1000", H.Shown());
        Assert.True(SceneMenuManager.Instance.visualCars[1].gameObject.activeSelf);
        // Next from the last car wraps back to the Buggy; the second Next returns to the Jeep for
        // the purchase.
        H.Click("btnCarNext");
        Assert.Contains("txtCarName: BUGGY", H.Shown());
        H.Click("btnCarNext");

        // Buying takes 1500 - 1000 = 500, marks the Jeep bought, makes it current and sets
        // multiplierReward to 1.
        H.Click("btnCarBuy");
        Assert.Equal(500, H.Data.money.Value);
        Assert.True(H.Data.cars[1].isBought);
        Assert.Equal(1, H.Data.currentCar.Value);
        Assert.Equal(1, H.Data.multiplierReward);
        Assert.Contains("txtCarSelect: SELECTED", H.Shown());

        // Next wraps to the Buggy, which is owned but no longer current, so it shows SELECT
        // instead of SELECTED.
        H.Click("btnCarNext");
        Assert.Contains("txtCarSelect: SELECT", H.Shown());
        // On an owned car the same buy button only selects it: the current car becomes 0 and the
        // money stays 500.
        H.Click("btnCarBuy");
        Assert.Equal(0, H.Data.currentCar.Value);
        Assert.Equal(500, H.Data.money.Value);
        H.Click("btnCarNext");
        // The shop is left while the Jeep is on show, and the menu must go back to the selected
        // Buggy's model.
        H.Click("btnShopBack");
        Assert.True(SceneMenuManager.Instance.visualCars[0].gameObject.activeSelf);
        Assert.False(SceneMenuManager.Instance.visualCars[1].gameObject.activeSelf);
    }

    // Upgrade rows show level of maxLvl, buying takes upgradesPrice[level], no button at max or on another car; missiles.
    [Fact]
    public void Upgrades()
    {
        H.Menu();
        H.Data.money.Value = 1000;
        H.Click("btnShop");
        // The same Bar instance is checked again after the shop switches cars, so the row reuses
        // it for whichever car is shown.
        Bar bar = GameObject.Find("RowHealth").GetComponentInChildren<Bar>();
        Assert.Equal(5, bar.MaxValue);
        Assert.Equal(0, bar.Fill);
        // Five upgrade rows at level 0 each cost upgradesPrice[0], which is 50.
        Assert.Equal(5, H.Shown().Count(l => l.StartsWith("txtCost") && l.EndsWith(": 50")));

        // 1000 - 50 = 950. The upgrade raises both the health level and the car's upgradesCount,
        // and the next cost is upgradesPrice[1], 100.
        H.Click("btnUpHealth");
        Assert.Equal(950, H.Data.money.Value);
        Assert.Equal(1, H.Data.cars[0].health);
        Assert.Equal(1, H.Data.cars[0].upgradesCount);
        Assert.Contains("txtCostHealth: 100", H.Shown());
        Assert.Single(H.Shown(), "lvlHealth: #");
        // Four more upgrades bring health to 5, the Buggy's maxLvl. Money falls to 250, so the
        // five upgrades cost 750 in all.
        for (int i = 0; i < 4; i++) H.Click("btnUpHealth");
        Assert.Equal(250, H.Data.money.Value);
        Assert.Equal(5, H.Shown().Count(l => l == "lvlHealth: #"));
        // Only the maxed row loses its button; the other rows keep theirs.
        Assert.DoesNotContain("[btnUpHealth]", H.Shown());
        Assert.Contains("[btnUpTurelDamage]", H.Shown());

        Assert.Contains("txtMissiles: AMOUNT: 0", H.Shown());
        Assert.Contains("txtCostMissile: 100", H.Shown());
        // The missile price of 100 is taken from the 250 left over, leaving 150.
        H.Click("btnBuyMissile");
        Assert.Equal(150, H.Data.money.Value);
        Assert.Equal(1, H.Data.missileCount.Value);
        Assert.Contains("txtMissiles: AMOUNT: 1", H.Shown());

        // The Jeep is neither bought nor current, so no upgrade button shows, and the bar's
        // maximum becomes its maxLvl, 8.
        H.Click("btnCarNext");
        Assert.DoesNotContain(H.Shown(), l => l.StartsWith("[btnUp"));
        Assert.Equal(8, bar.MaxValue);
    }

    // One item per skin tinted by name; a click previews it; buy or select; leaving restores the equipped skin.
    [Fact]
    public void Skins()
    {
        H.Menu();
        H.Data.money.Value = 500;
        H.Click("btnShop");
        H.Click("tabSkins");
        // The assertion relies on the items being found in skin order, white, green, blue, red.
        ShopSkinsItem[] items = Object.FindObjectsOfType<ShopSkinsItem>();
        Assert.Equal(new[] { Color.white, Color.green, Color.blue, Color.red }, items.Select(i => i.previewImg.color));

        // Clicking an item only previews it. Index 2 puts the blue material on car 0 before
        // anything is bought.
        H.Click("btnSkin", 2);
        Assert.Equal("Skin_blue", Skin(0));
        Assert.Contains("txtSkinNavName: SKIN: BLUE", H.Shown());
        Assert.Contains("txtSkinNavPrice: 200", H.Shown());
        // 500 - 200 = 300. The blue skin is marked bought and equipped as skin 2.
        H.Click("btnSkinBuy");
        Assert.Equal(300, H.Data.money.Value);
        Assert.True(H.Data.cars[0].skins[2].isBought);
        Assert.Equal(2, H.Data.cars[0].currentSkin.Value);
        Assert.Contains("txtSkinNavSelect: SELECTED", H.Shown());

        // Previewing green without buying changes the model, and switching tab puts the equipped
        // blue back.
        H.Click("btnSkin", 1);
        Assert.Equal("Skin_green", Skin(0));
        H.Click("tabUpgrades");
        Assert.Equal("Skin_blue", Skin(0));

        H.Click("tabSkins");
        // The white skin is owned but not equipped, so it shows SELECT. Pressing buy then equips
        // it at no cost, leaving 300.
        H.Click("btnSkin", 0);
        Assert.Contains("txtSkinNavSelect: SELECT", H.Shown());
        H.Click("btnSkinBuy");
        Assert.Equal(0, H.Data.cars[0].currentSkin.Value);
        Assert.Equal(300, H.Data.money.Value);
        Assert.Equal("Skin_white", Skin(0));

        // A current car with fewer skins lists only its own, and one with more lists them all.
        H.Data.cars[1].skins.RemoveAt(3);
        H.Data.cars[1].isBought = true;
        // The Jeep, now with three skins, is shown first, then the Buggy with four. Toggling the
        // tabs rebuilds the list, so a count equal to each car's own skins means the list is
        // neither cut short by a smaller car nor padded from a larger one.
        foreach (int car in new[] { 1, 0 })
        {
            H.Data.currentCar.Value = car;
            H.Click("tabUpgrades");
            H.Click("tabSkins");
            Assert.Equal(H.Data.cars[car].skins.Count, Object.FindObjectsOfType<ShopSkinsItem>().Length);
        }
        // After the Buggy rebuild the fourth item exists again and shows its name in upper case.
        Assert.Equal("RED", Object.FindObjectsOfType<ShopSkinsItem>()[3].titleTxt.text);
    }

    // One item per location; a locked one is bought; an owned one loads its game scene through Loading.
    [Fact]
    public void Levels()
    {
        H.Menu();
        // 600 covers the City's price of 500. The Desert is owned from the start, so only one PLAY
        // label shows.
        H.Data.money.Value = 600;
        H.Click("btnPlay");
        Assert.Contains("txtLevelsCar: BUGGY", H.Shown());
        Assert.Contains("txtLevelName: DESERT", H.Shown());
        Assert.Contains("txtLevelName: CITY", H.Shown());
        Assert.Contains("txtLevelCost: 500", H.Shown());
        Assert.Single(H.Shown(), "txtLevelSelect: PLAY");

        // Clicking a locked level buys it rather than starting it: 600 - 500 = 100, and both
        // levels then show PLAY.
        H.Click("btnLevel", 1);
        Assert.Equal(100, H.Data.money.Value);
        Assert.True(H.Data.locations[1].isBought);
        Assert.Equal(2, H.Shown().Count(l => l == "txtLevelSelect: PLAY"));

        // A second click on the now owned level passes through Loading into the scene named after
        // its index, records it as currentLocation and spawns that arena.
        H.Click("btnLevel", 1);
        H.Until(() => H.Scene == "Loading", 2);
        H.Until(() => H.Scene == "Game_1", 5);
        Assert.Equal(1, SaverGameData.Instance.currentLocation);
        Assert.NotNull(GameObject.Find("Arena_1(Clone)"));
    }

    // The item shop lists the cars with sprites; navigate, buy, select; onSelectItem fires with the index.
    [Fact]
    public void ItemShop()
    {
        H.Menu();
        H.Data.money.Value = 1000;
        H.Click("btnShop");
        H.Click("tabItems");
        ShopWithItems shop = Object.FindObjectOfType<ShopWithItems>();
        List<int> selected = new List<int>();
        // The listener collects every index passed to onSelectItem, which is checked at the end.
        shop.onSelectItem.AddListener(selected.Add);
        ShopItem[] items = Object.FindObjectsOfType<ShopItem>();
        // Sprites follow the car index. Titles keep the config's casing, unlike the car shop's
        // upper-case labels.
        Assert.Equal(new[] { "Car0", "Car1" }, items.Select(i => i.previewImg.sprite.name));
        Assert.Equal(new[] { "Buggy", "Jeep" }, items.Select(i => i.titleTxt.text));

        H.Click("btnItem", 1);
        Assert.Contains("txtItemNavName: Jeep", H.Shown());
        Assert.Contains("txtItemNavPrice: 1000", H.Shown());
        Assert.Equal("Car1", GameObject.Find("imgItemNav").GetComponent<Image>().sprite.name);
        // The purchase spends all 1000. The item becomes selected and the Jeep current.
        H.Click("btnItemBuy");
        Assert.Equal(0, H.Data.money.Value);
        Assert.True(H.Data.cars[1].isBought);
        Assert.Equal(1, H.Data.currentCar.Value);
        Assert.Equal(ShopItem.ItemState.selected, items[1].State);

        // Selecting the owned Buggy costs nothing. The list {1, 0} shows that onSelectItem fires
        // for a buy that selects as well as for a plain select, and the Jeep drops from selected
        // to bought.
        H.Click("btnItem", 0);
        H.Click("btnItemBuy");
        Assert.Equal(0, H.Data.currentCar.Value);
        Assert.Equal(new[] { 1, 0 }, selected);
        Assert.Equal(ShopItem.ItemState.bought, items[1].State);
    }

    // Tabs switch their pages and mark the chosen tab; the shop sends "Shop" and "Close Shop".
    [Fact]
    public void Tabs()
    {
        H.Menu();
        H.Click("btnShop");
        TabbedPages tabs = Object.FindObjectOfType<TabbedPages>();
        // The captured log is split into lines, so each event must appear as a whole line.
        string[] log = H.Log.ToString().Split('\n');
        Assert.Contains("Flurry event: Shop", log);
        Assert.DoesNotContain("Flurry event: Close Shop", log);
        // The first page is active when the shop opens.
        Assert.Equal(new[] { true, false, false }, tabs.pages.Select(p => p.page.activeSelf));

        H.Click("tabSkins");
        Assert.Equal(new[] { false, true, false }, tabs.pages.Select(p => p.page.activeSelf));
        // Only the chosen tab gets the TabOn sprite.
        Assert.Equal(new[] { "TabOff", "TabOn", "TabOff" }, tabs.pages.Select(p => p.tab.GetComponent<Image>().sprite.name));
        H.Click("tabItems");
        Assert.Equal(new[] { false, false, true }, tabs.pages.Select(p => p.page.activeSelf));

        // The close event is sent only when the shop is left, not when it opens.
        H.Click("btnShopBack");
        Assert.Contains("Flurry event: Close Shop", H.Log.ToString().Split('\n'));
    }
}
