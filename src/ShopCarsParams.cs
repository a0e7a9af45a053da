/*
 * Drives the car-upgrade panel: five upgrade rows for the car being browsed, plus a missile
 * purchase row. Start subscribes to the current-car and browsed-car values so that a change to
 * either rebuilds the rows through RefreshView, and it wires the missile button once. RefreshView
 * reads the browsed car's levels and shows each row's price from dataUpgradesPrice, indexed by
 * that level. It then rebinds each row's add button to a handler that spends money, raises the
 * level and refreshes only that row. Every subscription goes into the scene manager's disposables,
 * so its lifetime follows that collection rather than this component.
 */
using UnityEngine;
using UnityEngine.UI;
using UniRx;

public class ShopCarsParams : MonoBehaviour
{
    /// <summary>
    /// One row per upgradable car stat; each row's level is read from, and written to, the matching
    /// field of the browsed car's data.
    /// </summary>
    [SerializeField]
    [Space(10)]
    private ParamsItem turelDamage;

    [SerializeField]
    private ParamsItem turelRechargeSpeed;

    [SerializeField]
    private ParamsItem missileDamage;

    [SerializeField]
    private ParamsItem missileRechargeSpeed;

    [SerializeField]
    private ParamsItem health;

    /// <summary>
    /// Missile row: a consumable count bought at a fixed price rather than a stat with levels.
    /// </summary>
    [SerializeField]
    private MissilesItem missiles;

    private SceneMenuManager sceneMenuManager;
    private SaverGameData saverGameData;

    /// <summary>
    /// Key passed to GBNHZshow after each successful upgrade; setting it to an empty string skips
    /// that call.
    /// </summary>
    public string gbnhzshowOnUpgrade = "upgrade";

    /// <summary>
    /// Resolves the shared managers here so they are set before Start and the click handlers use
    /// them.
    /// </summary>
    private void Awake()
    {
        sceneMenuManager = Singleton<SceneMenuManager>.Instance;
        saverGameData = PersistentSingleton<SaverGameData>.Instance;
    }

    private void Start()
    {
        // A change to either the car in use or the browsed car rebuilds every row, since both the
        // levels shown and whether buying is allowed depend on them.
        saverGameData.gameData.currentCar.Subscribe((x) => RefreshView()).AddTo(sceneMenuManager.disposables);
        sceneMenuManager.navigatedCar.Subscribe((x) => RefreshView()).AddTo(sceneMenuManager.disposables);

        // The missile price is always the last entry of dataUpgradesPrice and does not depend on
        // any level.
        missiles.RefreshView(saverGameData.gameData.missileCount.Value, true, saverGameData.dataUpgradesPrice[saverGameData.dataUpgradesPrice.Count - 1]);

        // Keeps the amount label in step with the missile count; for example, a count of 3 shows
        // AMOUNT: 3.
        saverGameData.gameData.missileCount.SubscribeToText(missiles.amount, (x) => string.Format("AMOUNT: {0}", x)).AddTo(sceneMenuManager.disposables);

        missiles.buttonAdd.onClick.AddListener(() =>
        {
            // The price is read again on each click rather than captured once when the button is
            // wired.
            int price = saverGameData.dataUpgradesPrice[saverGameData.dataUpgradesPrice.Count - 1];

            if (saverGameData.gameData.money.Value >= price)
            {
                saverGameData.gameData.money.Value -= price;
                saverGameData.gameData.missileCount.Value += 1;
                // Each missile purchase, like each upgrade, also raises multiplierReward by one.
                saverGameData.gameData.multiplierReward++;

                Singleton<SoundMng>.Instance.PlaySound(SoundMng.SoundType.Buy);
                LANRIDORFlurry.Instance.pSetEventKeyVal("Buy Item", "Missile");
                GBNHZshow.Instance.Show("buymissile");
            }
            else
            {
                // Not enough money: nothing is deducted, and the no-money popup opens instead.
                sceneMenuManager.OpenPopupNoMoney();
            }
        });
    }

    /// <summary>
    /// Rebuilds all five stat rows for the car selected by navigatedCar; the five blocks below
    /// repeat one pattern with a different stat field.
    /// </summary>
    void RefreshView()
    {
        // navigatedCar is an index into gameData.cars; the handlers below capture this entry and
        // change its fields directly.
        CarData navigatedCarData = saverGameData.gameData.cars[sceneMenuManager.navigatedCar.Value];
        // Upgrades are offered only for the car currently in use; browsing another car shows its
        // levels without a buy option.
        bool showBuyBtn = saverGameData.gameData.currentCar.Value == sceneMenuManager.navigatedCar.Value;

        // Old handlers are removed first because RefreshView runs on every car change, and
        // AddListener would otherwise stack one more purchase handler per refresh, so a single
        // click would buy several levels.
        turelDamage.buttonAdd.onClick.RemoveAllListeners();
        // A row can be bought while its level is below maxLvl; the next level's price is
        // dataUpgradesPrice at the current level, so that list needs at least maxLvl entries.
        if (navigatedCarData.turelDamage < navigatedCarData.maxLvl && showBuyBtn == true)
        {
            turelDamage.RefreshView(navigatedCarData.turelDamage, navigatedCarData.maxLvl, showBuyBtn, saverGameData.dataUpgradesPrice[navigatedCarData.turelDamage]);
            turelDamage.buttonAdd.onClick.AddListener(() =>
            {
                // The level is read when the button is clicked, so repeated clicks charge the
                // price of each successive level.
                if (saverGameData.gameData.money.Value >= saverGameData.dataUpgradesPrice[navigatedCarData.turelDamage])
                {
                    saverGameData.gameData.money.Value -= saverGameData.dataUpgradesPrice[navigatedCarData.turelDamage];
                    navigatedCarData.turelDamage++;
					navigatedCarData.upgradesCount++;
					saverGameData.gameData.multiplierReward++;
                    // The captured showBuyBtn is reused here to mean whether this stat can still
                    // be raised.
                    showBuyBtn = navigatedCarData.turelDamage < navigatedCarData.maxLvl;
                    // At max level the price is not looked up, which avoids indexing
                    // dataUpgradesPrice at maxLvl; with maxLvl 5, level 4 costs
                    // dataUpgradesPrice[4], and after that purchase the row shows level 5, no buy
                    // option and price 0.
                    int buildPrice = (showBuyBtn == false) ? 0 : saverGameData.dataUpgradesPrice[navigatedCarData.turelDamage];
                    turelDamage.RefreshView(navigatedCarData.turelDamage, navigatedCarData.maxLvl, showBuyBtn, buildPrice);

                    Singleton<SoundMng>.Instance.PlaySound(SoundMng.SoundType.Buy);
                    // The event passes the car name joined with the stat name, and the new level
                    // as a string.
                    LANRIDORFlurry.Instance.pSetEventNameKeyVal("Buy Upgrade", navigatedCarData.name + " turelDamage", navigatedCarData.turelDamage.ToString());
                    if (gbnhzshowOnUpgrade != string.Empty)
                        GBNHZshow.Instance.Show(gbnhzshowOnUpgrade);
                }
                else
                {
                    sceneMenuManager.OpenPopupNoMoney();
                }
            });
        }
        else
        {
            // For a maxed stat, or a car other than the one in use, the row is drawn with no buy
            // option and price 0, and its button is left with no listener.
            turelDamage.RefreshView(navigatedCarData.turelDamage, navigatedCarData.maxLvl, false, 0);
        }

        turelRechargeSpeed.buttonAdd.onClick.RemoveAllListeners();
        // showBuyBtn still holds the current-car check here, because the handlers that reassign it
        // run only on later clicks, after RefreshView has returned.
        if (navigatedCarData.turelRechargeSpeed < navigatedCarData.maxLvl && showBuyBtn == true)
        {
            turelRechargeSpeed.RefreshView(navigatedCarData.turelRechargeSpeed, navigatedCarData.maxLvl, showBuyBtn, saverGameData.dataUpgradesPrice[navigatedCarData.turelRechargeSpeed]);
            turelRechargeSpeed.buttonAdd.onClick.AddListener(() =>
            {
                if (saverGameData.gameData.money.Value >= saverGameData.dataUpgradesPrice[navigatedCarData.turelRechargeSpeed])
                {
                    saverGameData.gameData.money.Value -= saverGameData.dataUpgradesPrice[navigatedCarData.turelRechargeSpeed];
                    navigatedCarData.turelRechargeSpeed++;
					navigatedCarData.upgradesCount++;
					saverGameData.gameData.multiplierReward++;
                    showBuyBtn = navigatedCarData.turelRechargeSpeed < navigatedCarData.maxLvl;
                    int buildPrice = (showBuyBtn == false) ? 0 : saverGameData.dataUpgradesPrice[navigatedCarData.turelRechargeSpeed];
                    turelRechargeSpeed.RefreshView(navigatedCarData.turelRechargeSpeed, navigatedCarData.maxLvl, showBuyBtn, buildPrice);

                    Singleton<SoundMng>.Instance.PlaySound(SoundMng.SoundType.Buy);
                    LANRIDORFlurry.Instance.pSetEventNameKeyVal("Buy Upgrade", navigatedCarData.name + " turelRechargeSpeed", navigatedCarData.turelRechargeSpeed.ToString());
                    if (gbnhzshowOnUpgrade != string.Empty)
                        GBNHZshow.Instance.Show(gbnhzshowOnUpgrade);
                }
                else
                {
                    sceneMenuManager.OpenPopupNoMoney();
                }
            });
        }
        else
        {
            turelRechargeSpeed.RefreshView(navigatedCarData.turelRechargeSpeed, navigatedCarData.maxLvl, false, 0);
        }

        // Missile damage follows the same pattern: clear the listeners, then offer the next level
        // only for the car in use below maxLvl.
        missileDamage.buttonAdd.onClick.RemoveAllListeners();
        if (navigatedCarData.missileDamage < navigatedCarData.maxLvl && showBuyBtn == true)
        {
            missileDamage.RefreshView(navigatedCarData.missileDamage, navigatedCarData.maxLvl, showBuyBtn, saverGameData.dataUpgradesPrice[navigatedCarData.missileDamage]);
            missileDamage.buttonAdd.onClick.AddListener(() =>
            {
                if (saverGameData.gameData.money.Value >= saverGameData.dataUpgradesPrice[navigatedCarData.missileDamage])
                {
                    saverGameData.gameData.money.Value -= saverGameData.dataUpgradesPrice[navigatedCarData.missileDamage];
                    navigatedCarData.missileDamage++;
					navigatedCarData.upgradesCount++;
					saverGameData.gameData.multiplierReward++;
					showBuyBtn = navigatedCarData.missileDamage < navigatedCarData.maxLvl;
                    int buildPrice = (showBuyBtn == false) ? 0 : saverGameData.dataUpgradesPrice[navigatedCarData.missileDamage];
                    missileDamage.RefreshView(navigatedCarData.missileDamage, navigatedCarData.maxLvl, showBuyBtn, buildPrice);

                    Singleton<SoundMng>.Instance.PlaySound(SoundMng.SoundType.Buy);
                    LANRIDORFlurry.Instance.pSetEventNameKeyVal("Buy Upgrade", navigatedCarData.name + " missileDamage", navigatedCarData.missileDamage.ToString());
                    if (gbnhzshowOnUpgrade != string.Empty)
                        GBNHZshow.Instance.Show(gbnhzshowOnUpgrade);
                }
                else
                {
                    sceneMenuManager.OpenPopupNoMoney();
                }
            });
        }
        else
        {
            missileDamage.RefreshView(navigatedCarData.missileDamage, navigatedCarData.maxLvl, false, 0);
        }

        // Missile recharge speed repeats the pattern; its price is indexed by its own level,
        // independent of the other stats.
        missileRechargeSpeed.buttonAdd.onClick.RemoveAllListeners();
        if (navigatedCarData.missileRechargeSpeed < navigatedCarData.maxLvl && showBuyBtn == true)
        {
            missileRechargeSpeed.RefreshView(navigatedCarData.missileRechargeSpeed, navigatedCarData.maxLvl, showBuyBtn, saverGameData.dataUpgradesPrice[navigatedCarData.missileRechargeSpeed]);
            missileRechargeSpeed.buttonAdd.onClick.AddListener(() =>
            {
                if (saverGameData.gameData.money.Value >= saverGameData.dataUpgradesPrice[navigatedCarData.missileRechargeSpeed])
                {
                    saverGameData.gameData.money.Value -= saverGameData.dataUpgradesPrice[navigatedCarData.missileRechargeSpeed];
                    navigatedCarData.missileRechargeSpeed++;
					navigatedCarData.upgradesCount++;
					saverGameData.gameData.multiplierReward++;
					showBuyBtn = navigatedCarData.missileRechargeSpeed < navigatedCarData.maxLvl;
                    int buildPrice = (showBuyBtn == false) ? 0 : saverGameData.dataUpgradesPrice[navigatedCarData.missileRechargeSpeed];
                    missileRechargeSpeed.RefreshView(navigatedCarData.missileRechargeSpeed, navigatedCarData.maxLvl, showBuyBtn, buildPrice);

                    Singleton<SoundMng>.Instance.PlaySound(SoundMng.SoundType.Buy);
                    LANRIDORFlurry.Instance.pSetEventNameKeyVal("Buy Upgrade", navigatedCarData.name + " missileRechargeSpeed", navigatedCarData.missileRechargeSpeed.ToString());
                    if (gbnhzshowOnUpgrade != string.Empty)
                        GBNHZshow.Instance.Show(gbnhzshowOnUpgrade);
                }
                else
                {
                    sceneMenuManager.OpenPopupNoMoney();
                }
            });
        }
        else
        {
            missileRechargeSpeed.RefreshView(navigatedCarData.missileRechargeSpeed, navigatedCarData.maxLvl, false, 0);
        }

        // Health is the last row; upgradesCount counts purchases across all five stats of this
        // car.
        health.buttonAdd.onClick.RemoveAllListeners();
        if (navigatedCarData.health < navigatedCarData.maxLvl && showBuyBtn == true)
        {
            health.RefreshView(navigatedCarData.health, navigatedCarData.maxLvl, showBuyBtn, saverGameData.dataUpgradesPrice[navigatedCarData.health]);
            health.buttonAdd.onClick.AddListener(() =>
            {
                if (saverGameData.gameData.money.Value >= saverGameData.dataUpgradesPrice[navigatedCarData.health])
                {
                    saverGameData.gameData.money.Value -= saverGameData.dataUpgradesPrice[navigatedCarData.health];
                    navigatedCarData.health++;
					navigatedCarData.upgradesCount++;
					saverGameData.gameData.multiplierReward++;
					showBuyBtn = navigatedCarData.health < navigatedCarData.maxLvl;
                    int buildPrice = (showBuyBtn == false) ? 0 : saverGameData.dataUpgradesPrice[navigatedCarData.health];
                    health.RefreshView(navigatedCarData.health, navigatedCarData.maxLvl, showBuyBtn, buildPrice);

                    Singleton<SoundMng>.Instance.PlaySound(SoundMng.SoundType.Buy);
                    LANRIDORFlurry.Instance.pSetEventNameKeyVal("Buy Upgrade", navigatedCarData.name + " health", navigatedCarData.health.ToString());
                    if (gbnhzshowOnUpgrade != string.Empty)
                        GBNHZshow.Instance.Show(gbnhzshowOnUpgrade);
                }
                else
                {
                    sceneMenuManager.OpenPopupNoMoney();
                }
            });
        }
        else
        {
            // Health is maxed or the car is not in use: shown read-only with no listener attached.
            health.RefreshView(navigatedCarData.health, navigatedCarData.maxLvl, false, 0);
        }
    }
}
