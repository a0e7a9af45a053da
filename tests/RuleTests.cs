// The rules the game rests on, related cases grouped; and the public calls of the config, shop balance, health, particle pool and index helpers.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class RuleTests
{
    /// <summary>
    /// JsonUtility cannot write a bare array at the top level, so the config rows are wrapped in a
    /// rows field before being written as sheet files.
    /// </summary>
    [Serializable]
    class Sheet<T> { public T[] rows; }

    // BattleStatistics: rank by points, kills, assists (ties keep list order); reward = points x 25 x 3, 2.5, 2.25 or 1 by place.
    [Theory]
    [InlineData(9, 0, 9, 0, 675)]
    [InlineData(8, 3, 2, 0, 600)]
    [InlineData(8, 3, 1, 1, 500)]
    [InlineData(6, 3, 0, 1, 375)]
    [InlineData(5, 2, 1, 2, 281)]
    [InlineData(4, 1, 1, 3, 100)]
    public void BattleRanking(int total, int kills, int assists, int place, int reward)
    {
        H.Start(true);
        GameController gc = H.Gc;
        // The player's stats come from the parameters; the three bots are fixed at (8,3,2),
        // (6,2,2) and (4,1,2) for points, kills and assists.
        int[][] stats = { new[] { total, kills, assists }, new[] { 8, 3, 2 }, new[] { 6, 2, 2 }, new[] { 4, 1, 2 } };
        // The player is first, then the bots in order. A full tie such as the second row therefore
        // leaves the player at place 0, for 8 × 25 × 3 = 600.
        List<CarStatistic> cars = new[] { gc.player }.Concat(gc.bots).Select(c => c.carStatistic).ToList();
        for (int i = 0; i < 4; i++)
        {
            cars[i].totally = stats[i][0];
            cars[i].destroyed = stats[i][1];
            cars[i].assistance = stats[i][2];
        }
        // Worked rows: (8,3,1) loses to (8,3,2) on assists and takes place 1 for 8 × 25 × 2.5 =
        // 500. (6,3,0) beats (6,2,2) on kills and also takes place 1, for 375. (5,2,1) takes place
        // 2 for 5 × 25 × 2.25 = 281.25, which comes out as 281.
        gc.battleStatistics.RoundFinish();
        List<CarStatistic> ranked = gc.battleStatistics.cars;
        Assert.Equal(place, ranked.IndexOf(cars[0]));
        // Removing the player from the ranking must leave the bots in their original order.
        Assert.Equal(cars.Skip(1), ranked.Where(c => c != cars[0]));
        Assert.Equal(place, gc.battleStatistics.playerOnEndRace.place);
        Assert.Equal(reward, gc.battleStatistics.playerOnEndRace.battleReward);
        Assert.Equal(total, gc.battleStatistics.playerOnEndRace.totally);
    }

    // CarStatistic: of the hits within 5 s, the earliest gets the kill (+2), the others an assist (+1), once.
    [Theory]
    [InlineData("A1 B3 C6.5", 0, 2, 1)]
    [InlineData("A1 B6", 2, 1, 0)]
    [InlineData("A1 B7", 0, 2, 0)]
    [InlineData("A1 B2 A6", 1, 2, 0)]
    [InlineData("C4 C4.5", 0, 0, 2)]
    public void KillAndAssistCredit(string hits, int a, int b, int c)
    {
        H.Start(true);
        GameController gc = H.Gc;
        GameCar[] attackers = { gc.player, gc.bots[0], gc.bots[1] };
        CarStatistic victim = gc.bots[2].carStatistic;
        foreach (string hit in hits.Split(' '))
            victim.SetAttacker(float.Parse(hit.Substring(1), CultureInfo.InvariantCulture), attackers[hit[0] - 'A']);
        // Called twice so that the assertions prove the credit is handed out only once.
        victim.CalculatePointsForAttacker();
        victim.CalculatePointsForAttacker();
        // Traced rows: in "A1 B7" A's hit lies six seconds before B's and drops out, so B takes
        // the kill alone. In "A1 B6" A's hit is exactly five seconds earlier and still counts, so
        // A kills and B assists. In "A1 B2 A6" A's later hit replaces its earlier one, so B's hit
        // at 2 is the earliest and takes the kill.
        int[] expected = { a, b, c };
        for (int i = 0; i < 3; i++)
        {
            CarStatistic s = attackers[i].carStatistic;
            Assert.Equal(expected[i], s.totally);
            // A total of 2 must come with one kill and 1 with one assist, never both.
            Assert.Equal(expected[i] == 2 ? 1 : 0, s.destroyed);
            Assert.Equal(expected[i] == 1 ? 1 : 0, s.assistance);
        }
    }

    // MissileController: SetStartAmmo loads a magazine from the reserve; a reload takes reloadTime, refills, needs a new press.
    [Theory]
    [InlineData(1, 2, false, 1, 1, 1, 0)]
    [InlineData(3, 2, false, 2, 0, 0, 0)]
    [InlineData(2, 5, false, 2, 3, 2, 1)]
    [InlineData(2, 0, false, 0, 0, 0, 0)]
    [InlineData(2, 0, true, 2, 2, 2, 2)]
    [InlineData(1, 5, true, 1, 5, 1, 5)]
    public void MissileAmmo(int magazine, int total, bool infinite, int ammo, int left, int reloaded, int leftAfter)
    {
        H.Start(true);
        MissileController m = H.Gc.player.missileController;
        m.enabled = true; // as the race start does
        H.Step(0.02f);
        m.magzineSize = magazine;
        m.totalAmmo = total;
        m.infiniteTotalAmmo = infinite;
        // Traced rows: magazine 2 from a reserve of 5 loads 2 and leaves 3. Magazine 3 from a
        // reserve of 2 loads only 2 and empties it. With infiniteTotalAmmo, magazine 1 from 5
        // leaves the reserve at 5.
        m.SetStartAmmo();
        Assert.Equal(ammo, m.ammo);
        Assert.Equal(left, m.totalAmmo);

        // The magazine is emptied by hand, the reload takes 0.5 s, and canFire is set as if the
        // fire button were held.
        m.ammo = 0;
        m.reloadTime = 0.5f;
        m.canFire = true;
        m.Reload();
        // At 0.4 s the reload has not finished: no ammo yet and the bar below 1. By 0.6 s it has
        // refilled.
        H.Step(0.4f);
        Assert.Equal(0, m.ammo);
        Assert.True(m.barReload < 1);
        H.Step(0.2f);
        Assert.Equal(reloaded, m.ammo);
        Assert.Equal(leftAfter, m.totalAmmo);
        Assert.Equal(1f, m.barReload);
        // canFire is false after the refill, so firing needs a fresh press.
        Assert.False(m.canFire);
    }

    // GameController: player stats by upgrade level (levels 0-2 count double), bots' by the car's upgrade count.
    [Theory]
    [InlineData(0, 0, 100, 2.0, 5, 10, 30, 80, 2.5, 4, 25)]
    [InlineData(2, 10, 120, 1.4, 9, 8, 50, 160, 2.0, 6, 35)]
    [InlineData(3, 15, 130, 1.55, 8, 8.5, 45, 200, 1.75, 7, 40)]
    public void StatTiers(int level, int upgrades, double hp, double turretReload, double turretDamage, double missileReload,
        double missileDamage, double botHp, double botReload, double botDamage, double botMissileDamage)
    {
        H.Menu();
        CarData car = H.Data.cars[0];
        // All five upgrade fields get the same level, so each player stat reflects that one level.
        car.health = car.turelDamage = car.turelRechargeSpeed = car.missileDamage = car.missileRechargeSpeed = level;
        car.upgradesCount = upgrades;
        GameController gc = H.Arena();
        // Player values follow base plus step × weighted level. Turret reload gives 2 − 0.15 × 4 =
        // 1.4 at level 2 and 2 − 0.15 × 3 = 1.55 at level 3, and damage 5 + 4 = 9 and 5 + 3 = 8;
        // health instead rises 10 per level, to 120 and 130.
        Assert.Equal(hp, gc.player.maxHp, 3);
        Assert.Equal(turretReload, gc.player.turelController.reloadTime, 3);
        Assert.Equal(turretDamage, gc.player.turelController.ammoDamage, 3);
        Assert.Equal(missileReload, gc.player.missileController.reloadTime, 3);
        Assert.Equal(missileDamage, gc.player.missileController.ammoDamage, 3);
        // Bot values rise with the player's upgradesCount: health 80 + 8 per upgrade (160 at 10,
        // 200 at 15), reload 2.5 − 0.05 per upgrade, turret damage 4 + 0.2 per upgrade, missile
        // damage 25 + 1 per upgrade.
        foreach (GameCar bot in gc.bots)
        {
            Assert.Equal(botHp, bot.maxHp, 3);
            Assert.Equal(botReload, bot.turelController.reloadTime, 3);
            Assert.Equal(botDamage, bot.turelController.ammoDamage, 3);
            Assert.Equal(botMissileDamage, bot.missileController.ammoDamage, 3);
        }
    }

    // ShopCarsParams, each row: price upgradesPrice[level], bar out of the car's maxLvl, no button at max or on another car.
    [Theory]
    [InlineData("TurelDamage", "turelDamage")]
    [InlineData("TurelRecharge", "turelRechargeSpeed")]
    [InlineData("MissileDamage", "missileDamage")]
    [InlineData("MissileRecharge", "missileRechargeSpeed")]
    [InlineData("Health", "health")]
    public void UpgradeRows(string row, string field)
    {
        H.Menu();
        CarData jeep = H.Data.cars[1];
        jeep.isBought = true;
        // The Jeep is bought and current, while the Buggy holds level 2 in the same field, so both
        // branches of each row are reached.
        H.Data.currentCar.Value = 1;
        H.Data.money.Value = 1000;
        H.Set(jeep, field, 7);
        H.Set(H.Data.cars[0], field, 2);
        H.Click("btnShop");
        Bar bar = GameObject.Find("Row" + row).GetComponentInChildren<Bar>();
        // The shop opens on the first car, the Buggy, even though the Jeep is current, showing its
        // maxLvl of 5 and level 2.
        Assert.Equal(5, bar.MaxValue);
        Assert.Equal(2, bar.Fill);
        // On a car that is not current no upgrade button or upgrade cost shows; only the missile
        // cost stays.
        Assert.DoesNotContain(H.Shown(), l => l.StartsWith("[btnUp") || l.StartsWith("txtCost") && !l.Contains("Missile:"));

        H.Click("btnCarNext");
        Assert.Equal(8, bar.MaxValue);
        Assert.Equal(7, bar.Fill);
        // Level 7 costs upgradesPrice[7], 500, while the other four rows at level 0 cost 50.
        Assert.Contains("txtCost" + row + ": 500", H.Shown());
        Assert.Equal(4, H.Shown().Count(l => l.StartsWith("txtCost") && l.EndsWith(": 50")));
        // The upgrade raises the field to 8, the Jeep's cap, and takes 1000 − 500 = 500;
        // upgradesCount and multiplierReward both become 1.
        H.Click("btnUp" + row);
        Assert.Equal(8, H.Get<int>(jeep, field));
        Assert.Equal(500, H.Data.money.Value);
        Assert.Equal(1, jeep.upgradesCount);
        Assert.Equal(1, H.Data.multiplierReward);
        Assert.Equal(8, bar.Fill);
        // At the cap only this row loses its button and cost; the other four buttons stay.
        Assert.DoesNotContain("[btnUp" + row + "]", H.Shown());
        Assert.DoesNotContain(H.Shown(), l => l.StartsWith("txtCost" + row));
        Assert.Equal(4, H.Shown().Count(l => l.StartsWith("[btnUp")));
    }

    // SaverGameData's new save: cars, skins and locations from the config, free ones bought, the last free current; tuning.
    [Fact]
    public void NewSave()
    {
        string dir = Directory.CreateTempSubdirectory("car-battle-").FullName;
        string config = Path.Combine(dir, "config");
        string battle = Directory.CreateDirectory(Path.Combine(config, "battle")).FullName;
        // The default sheets are read, the cars, skins and calculateReward rows are replaced, and
        // the result is written under the temporary config folder that this start reads.
        SaverGameData.ConfigVarsString[] strings = LANRIDOR.ProjectWT.LANRIDORCloud.ReadSheet<SaverGameData.ConfigVarsString>("battle", "stringVars");
        strings.First(r => r.name == "cars").value = "{\"names\":[\"Alpha\",\"Beta\",\"Gamma\"],\"prices\":[0,0,900],\"maxLvl\":[3,4,5]}";
        strings.First(r => r.name == "skins").value = "{\"names\":[\"red\",\"blue\",\"gold\"],\"prices\":[0,50,0]}";
        SaverGameData.ConfigVarsInt[] ints = LANRIDOR.ProjectWT.LANRIDORCloud.ReadSheet<SaverGameData.ConfigVarsInt>("battle", "intVars");
        ints.First(r => r.name == "calculateReward").value = 40;
        File.WriteAllText(Path.Combine(battle, "stringVars.json"), JsonUtility.ToJson(new Sheet<SaverGameData.ConfigVarsString> { rows = strings }));
        File.WriteAllText(Path.Combine(battle, "intVars.json"), JsonUtility.ToJson(new Sheet<SaverGameData.ConfigVarsInt> { rows = ints }));

        H.Menu(dir, config);
        GameData data = JsonUtility.FromJson<GameData>(File.ReadAllText(Path.Combine(H.Dir, "gameData.json")));
        // With car prices {0, 0, 900}, Alpha and Beta are free and bought, and currentCar is 1,
        // the last free one.
        Assert.Equal(new[] { "Alpha", "Beta", "Gamma" }, data.cars.Select(c => c.name));
        Assert.Equal(new[] { true, true, false }, data.cars.Select(c => c.isBought));
        Assert.Equal(new[] { 3, 4, 5 }, data.cars.Select(c => c.maxLvl));
        Assert.Equal(1, data.currentCar.Value);
        // Skin prices {0, 50, 0} make red and gold free on every car, and the current skin is 2,
        // the last free one.
        Assert.All(data.cars, c => Assert.Equal(new[] { true, false, true }, c.skins.Select(s => s.isBought)));
        Assert.All(data.cars, c => Assert.Equal(2, c.currentSkin.Value));
        // Locations keep the default config, so only the first is bought.
        Assert.Equal(new[] { true, false }, data.locations.Select(l => l.isBought));
        Assert.Equal(new[] { true, true, true, true, true }, data.showTutorial);
        Assert.Equal(0, data.money.Value);
        Assert.Equal(40, SaverGameData.Instance.calculateReward);
        // Values not overridden in the sheets keep the defaults, such as the player turret's
        // rechargeStep of −0.15 and the bots' starting health of 80.
        Assert.Equal(-0.15f, SaverGameData.Instance.dataTurelPlayer.rechargeStep);
        Assert.Equal(80, SaverGameData.Instance.dataHealthBot.healthStart);
    }

    // SaverGameData.CheckSaveData: names, prices and maxLvl that differ from the config are replaced; progress is kept.
    [Fact]
    public void CheckSaveData()
    {
        H.Menu();
        GameData data = H.Data;
        // Config fields (names, prices, maxLvl) are changed alongside progress fields (bought,
        // levels, current car, money) so that one reload shows which kind is replaced and which is
        // kept.
        data.cars[0].name = "Old";
        data.cars[0].price = 5;
        data.cars[0].maxLvl = 2;
        data.cars[1].skins[1].name = "pink";
        data.cars[1].skins[1].price = 1;
        data.locations[1].name = "Mars";
        data.locations[1].price = 9;
        data.cars[1].isBought = true;
        data.cars[1].turelDamage = 3;
        data.currentCar.Value = 1;
        data.money.Value = 42;
        SaverGameData.Instance.SaveGame();

        // Loading the same save directory runs the check against the config; the file is then read
        // back to see what was written.
        H.Menu(H.Dir);
        data = JsonUtility.FromJson<GameData>(File.ReadAllText(Path.Combine(H.Dir, "gameData.json")));
        Assert.Equal("Buggy", data.cars[0].name);
        Assert.Equal(0, data.cars[0].price);
        Assert.Equal(5, data.cars[0].maxLvl);
        Assert.Equal("green", data.cars[1].skins[1].name);
        Assert.Equal(100, data.cars[1].skins[1].price);
        Assert.Equal("City", data.locations[1].name);
        Assert.Equal(500, data.locations[1].price);
        Assert.True(data.cars[1].isBought);
        Assert.Equal(3, data.cars[1].turelDamage);
        Assert.Equal(1, data.currentCar.Value);
        Assert.Equal(42, data.money.Value);
    }

    // Bar: total tiles; Fill shows the first tiles' inner images; MaxValue marks the tiles below it available.
    [Theory]
    [InlineData(3, 5, 3, 5)]
    [InlineData(8, 8, 8, 8)]
    [InlineData(10, 6, 8, 6)]
    [InlineData(0, 8, 0, 8)]
    [InlineData(-1, 0, 0, 0)]
    public void BarFillAndMax(int fill, int max, int shown, int available)
    {
        H.Start(true);
        GameObject go = new GameObject("Bar");
        // The object stays inactive while the Bar is added and wired up. Unity delays Awake and
        // OnEnable on an inactive object, so the fields are set before the bar builds itself on
        // activation.
        go.SetActive(false);
        Image tile = new GameObject("Tile").AddComponent<Image>();
        tile.transform.SetParent(go.transform, false);
        new GameObject("On").AddComponent<Image>().transform.SetParent(tile.transform, false);
        Bar bar = go.AddComponent<Bar>();
        bar.startBarTile = tile;
        bar.onTiles = tile.transform.GetChild(0).GetComponent<Image>();
        bar.availableSprite = Sprite.Create(new Texture2D(1, 1), new Rect(0, 0, 1, 1), new Vector2(0, 0), 1);
        bar.unavailableSprite = Sprite.Create(new Texture2D(1, 1), new Rect(0, 0, 1, 1), new Vector2(0, 0), 1);
        go.SetActive(true);
        Image[] tiles = Enumerable.Range(0, go.transform.childCount).Select(i => go.transform.GetChild(i).GetComponent<Image>()).ToArray();
        // The single template tile grows into eight tiles when the bar activates.
        Assert.Equal(8, tiles.Length);

        // Both values are first set to full so each row starts from the same state, whatever was
        // set before.
        bar.MaxValue = 8;
        bar.Fill = 8;
        bar.MaxValue = max;
        bar.Fill = fill;
        // Traced rows: fill 10 with max 6 shows 8 tiles, capped by the tile count rather than by
        // max, with 6 available. Fill −1 shows none. Max 0 leaves none available.
        Assert.Equal(shown, tiles.Count(t => t.transform.GetChild(0).gameObject.activeSelf));
        Assert.True(tiles.Take(shown).All(t => t.transform.GetChild(0).gameObject.activeSelf));
        Assert.Equal(available, tiles.Count(t => t.sprite == bar.availableSprite));
        Assert.True(tiles.Skip(available).All(t => t.sprite == bar.unavailableSprite));
    }

    // A fresh LANRIDORShopBalance from two sheets: skills Speed and Power, characters Hero and Rival.
    static void Balance()
    {
        // Clearing the stored instance makes the next Instance access build a new object, so each
        // call starts without earlier tables.
        H.Set(typeof(LANRIDORShopBalance), "instance", null);
        SheetTable<int> skills = new SheetTable<int>
        {
            rowNames = { "Speed", "Power" },
            columnNames = { "baseValue", "value1", "value2", "value3", "cost0", "cost1", "cost2" },
            values = { 10, 12, 15, 20, 100, 200, 300, 1, 2, 3, 4, 5, 6, 7 },
        };
        SheetTable<int> characters = new SheetTable<int>
        {
            rowNames = { "Hero", "Rival" },
            columnNames = { "onStart", "cost", "Speed_MIN", "Speed_MAX" },
            values = { 1, 0, 1, 3, 0, 500, 0, 2 },
        };
        LANRIDORShopBalance.Instance.InitSkillsBalnce(skills);
        LANRIDORShopBalance.Instance.InitCharactersBalnce(characters);
    }

    // LANRIDORShopBalance: skill values by level (0 or less the base, past the table 0) and costs by level.
    [Theory]
    [InlineData("Speed", -1, 10, 0)]
    [InlineData("Speed", 0, 10, 100)]
    [InlineData("Speed", 1, 12, 200)]
    [InlineData("Speed", 3, 20, 0)]
    [InlineData("Speed", 4, 0, 0)]
    [InlineData("Power", 2, 3, 7)]
    [InlineData("None", 1, 0, 0)]
    public void ShopBalanceValues(string skill, int level, int value, int cost)
    {
        H.Start(true);
        Balance();
        // Traced rows: level 3 gives value3, 20, but no cost because there is no cost3 column.
        // Level 4 is past every column and gives 0 for both. Power at level 2 gives 3 and cost 7.
        Assert.Equal(value, LANRIDORShopBalance.Instance.GetSkillValue(skill, level));
        Assert.Equal(cost, LANRIDORShopBalance.Instance.GetSkillCost(skill, level));
    }

    // LANRIDORShopBalance characters: levels kept in PlayerPrefs, start at MIN, clamped on load, Upgrade stops at the cap.
    [Fact]
    public void ShopBalanceLevels()
    {
        H.Start(true);
        // A stored level of 9 is set before the balance loads, above Rival's cap of 2.
        PlayerPrefs.SetInt("Rival_Speed_LEVEL", 9);
        Balance();
        LANRIDORShopBalance balance = LANRIDORShopBalance.Instance;
        Assert.True(balance.IsInited);
        Assert.Equal(1, PlayerPrefs.GetInt("HAS Hero"));
        Assert.Equal(0, PlayerPrefs.GetInt("HAS Rival"));
        Assert.Equal(500, balance.characters[1].cost);
        // Hero's Speed starts at its MIN of 1, and that level is written to PlayerPrefs.
        CharacterSkill speed = balance.GetCharacterSkill("Hero", "Speed");
        Assert.Equal(1, speed.currentLevel);
        Assert.Equal(1, PlayerPrefs.GetInt("Hero_Speed_LEVEL"));
        // Hero has no Power columns, so the skill takes the defaults 0 and 10.
        CharacterSkill power = balance.GetCharacterSkill("Hero", "Power");
        Assert.Equal(0, power.minLevel);
        Assert.Equal(10, power.maxLevel);
        Assert.Null(balance.GetCharacterSkill("Nobody", "Speed"));

        // Two upgrades reach the cap of 3; a third leaves the level and the stored value at 3.
        speed.Upgrade();
        speed.Upgrade();
        Assert.Equal(3, speed.currentLevel);
        speed.Upgrade();
        Assert.Equal(3, speed.currentLevel);
        Assert.Equal(3, PlayerPrefs.GetInt("Hero_Speed_LEVEL"));

        CharacterSkill rival = balance.GetCharacterSkill("Rival", "Speed");
        // On load the level is clamped to 2 but PlayerPrefs keeps 9; only an Upgrade at the cap
        // writes back the clamped 2.
        Assert.Equal(2, rival.currentLevel);
        Assert.Equal(9, PlayerPrefs.GetInt("Rival_Speed_LEVEL"));
        rival.Upgrade();
        Assert.Equal(2, rival.currentLevel);
        Assert.Equal(2, PlayerPrefs.GetInt("Rival_Speed_LEVEL"));

        // A rebuilt balance reads Hero's stored 3 instead of starting again at MIN.
        Balance();
        Assert.Equal(3, LANRIDORShopBalance.Instance.GetCharacterSkill("Hero", "Speed").currentLevel);
    }

    // Every shop with too little money: the NoMoney popup opens and nothing changes.
    [Theory]
    [InlineData("btnShop btnCarNext btnCarBuy")]
    [InlineData("btnShop btnUpTurelDamage")]
    [InlineData("btnShop btnBuyMissile")]
    [InlineData("btnShop tabSkins btnSkin/1 btnSkinBuy")]
    [InlineData("btnPlay btnLevel/1")]
    [InlineData("btnShop tabItems btnItem/1 btnItemBuy")]
    public void NoMoney(string clicks)
    {
        H.Menu();
        // 49 is below the cheapest price seen in these shops, the 50 for an upgrade.
        H.Data.money.Value = 49;
        string[] buttons = clicks.Split(' ');
        string before = null;
        foreach (string b in buttons)
        {
            // The snapshot is taken just before the last click, the purchase, so changes from the
            // earlier navigation clicks are not counted.
            if (b == buttons.Last()) before = JsonUtility.ToJson(H.Data);
            // A "name/index" token clicks that index among buttons with the same name; a plain
            // name uses index 0.
            string[] name = b.Split('/');
            H.Click(name[0], name.Length > 1 ? int.Parse(name[1]) : 0);
        }
        Assert.Contains("txtNoMoneyTitle: NOT ENOUGH MONEY", H.Shown());
        Assert.Equal(before, JsonUtility.ToJson(H.Data));
        Assert.Equal(49, H.Data.money.Value);
    }

    // LANRIDORGameConfig.Get, items balance, Health.ApplyDamage, ParticleSystemPool, IEnumerableExtension.
    [Fact]
    public void PublicCalls()
    {
        H.Start(true);
        LANRIDORGameConfig config = new GameObject("Config").AddComponent<LANRIDORGameConfig>();
        config.cloudDocumentID = "battle";
        // Before the config has loaded Get returns an empty string; once loaded, a known key
        // returns its JSON and an unknown key returns null.
        Assert.Equal("", LANRIDORGameConfig.Get("cars"));
        H.Step(0.04f);
        Assert.StartsWith("{\"names\":[\"Buggy\",\"Jeep\"]", LANRIDORGameConfig.Get("cars"));
        Assert.Null(LANRIDORGameConfig.Get("none"));

        LANRIDORShopBalance.Instance.InitItemsBalance(new[] { new ItemBalanceSerialized { name = "Cue", cost = 30 } });
        Assert.Equal("Cue", LANRIDORShopBalance.Instance.items[0].name);
        Assert.Equal(30, LANRIDORShopBalance.Instance.items[0].cost);

        GameObject target = new GameObject("Target");
        AudioSource audio = target.AddComponent<AudioSource>();
        Health health = target.AddComponent<Health>();
        health.getHitSound = AudioClip.Create("Hit", 100, 1, 100, false);
        H.Step(0.04f);
        // Health starts at 100 here: 100 − 30 = 70, and the hit clip is played once on the
        // object's AudioSource.
        health.ApplyDamage(30);
        Assert.Equal(70, health.health);
        Assert.Equal("Hit", audio.played.Single().name);
        // Damage that brings health to 0 destroys the object, which Unity's == then reports as
        // null.
        health.ApplyDamage(70);
        Assert.Equal(0, health.health);
        H.Step(0.02f);
        Assert.True(target == null);

        GameObject fx = EngineLoop.CreatePrefab("Fx");
        ParticleSystemPool pool = new GameObject("Pool").AddComponent<ParticleSystemPool>();
        pool.system = fx.AddComponent<ParticleSystem>();
        // The pool builds poolAmount copies of the system as its children.
        pool.poolAmount = 2;
        H.Step(0.04f);
        Assert.Equal(2, pool.transform.childCount);
        pool.DrawEffectAtWorldCoordinates(new Vector3(1, 2, 3));
        pool.DrawEffectAtWorldCoordinates(Vector3.zero);
        ParticleSystem first = pool.transform.GetChild(0).GetComponent<ParticleSystem>();
        Assert.True(first.gameObject.activeSelf && first.IsAlive());
        Assert.True(first.transform.position == new Vector3(1, 2, 3));
        // With both copies still playing, a third request throws InvalidOperationException.
        Assert.Throws<InvalidOperationException>(() => pool.DrawEffectAtWorldCoordinates(Vector3.one));
        // After a second the first copy has finished and is reused at the new position.
        H.Step(1);
        pool.DrawEffectAtWorldCoordinates(Vector3.one);
        Assert.True(first.transform.position == Vector3.one);

        IEnumerable<IEnumerableExtension.IndexerPair<string>> pairs = new[] { "a", "b" }.Enumerated();
        Assert.Equal(new[] { "0a", "1b" }, pairs.Select(p => p.index + p.item));
        // Enumerating the same result twice gives the same pairs, so Enumerated can be walked more
        // than once.
        Assert.Equal(new[] { "0a", "1b" }, pairs.Select(p => p.index + p.item));
        Assert.Equal(new[] { 0, 1, 2 }, new[] { 'x', 'y', 'z' }.GetIndexes());
    }
}
