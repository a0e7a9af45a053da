/*
 * Holds the serializable save state: control scheme, money, current car, missile count, tutorial
 * flags, and per-car, per-skin and per-location purchase data. CarData builds its skin list from
 * configSkins.names and configSkins.prices taken as parallel lists, and every item priced 0 starts
 * as bought.
 */
using System;
using System.Collections.Generic;
using UniRx;

[Serializable]
public class GameData {
    public int typeControl;
    public int multiplierReward;
    public List<CarData> cars;
    public List<LocationData> locations;
    /// <summary>
    /// GameController reads entry 0 to choose bot skins.
    /// </summary>
    public List<bool> showTutorial;
    public IntReactiveProperty money = new IntReactiveProperty(0);
    public IntReactiveProperty currentCar = new IntReactiveProperty(0);
    public IntReactiveProperty missileCount = new IntReactiveProperty(0);
}

[Serializable]
public class CarData {
    public string name;
    public bool isBought;
    public int price;
    public List<SkinData> skins;
    /// <summary>
    /// Upgrade levels used by GameController to scale player and bot stats.
    /// </summary>
    public int health;
    public int turelDamage;
    public int turelRechargeSpeed;
    public int missileDamage;
    public int missileRechargeSpeed;
    public int upgradesCount;
    public int maxLvl;
    public IntReactiveProperty currentSkin = new IntReactiveProperty(0);

    public CarData(string name, int price, int maxLvl, SaverGameData.ConfigSkins configSkins) {
        this.name = name;
        isBought = price == 0;
        this.price = price;
        this.maxLvl = maxLvl;
        skins = new List<SkinData>();
        // prices needs at least as many entries as names; currentSkin ends on the last free skin.
        // Example: prices [0,100,0] give currentSkin 2.
        for (int i = 0; i < configSkins.names.Count; i++) {
            var skin = new SkinData(configSkins.names[i], configSkins.prices[i]);
            if (skin.isBought) {
                currentSkin.Value = i;
            }
            skins.Add(skin);
        }
    }
}

[Serializable]
public class SkinData {
    public string name;
    public bool isBought;
    public int price;

    public SkinData(string name, int price) {
        this.name = name;
        isBought = price == 0;
        this.price = price;
    }
}

[Serializable]
public class LocationData {
    public string name;
    public bool isBought;
    public int price;

    public LocationData(string name, int price) {
        this.name = name;
        isBought = price == 0;
        this.price = price;
    }
}
