// The battle, entered from the menu as a user does (or built alone in debug).
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// Every test begins with H.Menu or H.Start, which give it a fresh engine loop and save folder; the
/// harness's shared static state is why the assembly turns off parallel test runs.
/// </summary>
public class BattleTests
{
    /// <summary>
    /// Player first, then the bots, copied into a new list so a test can filter it without touching
    /// the controller's own list.
    /// </summary>
    static List<GameCar> Cars(GameController gc) { return new[] { gc.player }.Concat(gc.bots).ToList(); }

    /// <summary>
    /// Takes the skin from material slot 0 of the body's Renderer, so the skin must sit in that
    /// slot.
    /// </summary>
    static string Skin(GameCar car) { return car.body.GetComponent<Renderer>().sharedMaterials[0].name; }

    /// <summary>
    /// Reads activeSelf, not activeInHierarchy, so this reports the smoke's own switch even while
    /// the car is hidden; if the child is missing, Find gives null and the test fails with an
    /// exception.
    /// </summary>
    static bool Smoke(GameCar car) { return car.transform.Find("SmokeDamage").gameObject.activeSelf; }

    // The arena, the player's car and skin, named bots, the health slider, countdown 3 2 1 START then unfrozen, music.
    [Fact]
    public void BattleSetUp()
    {
        H.Menu();
        // Set before the arena loads, so the player car spawned there must take it from the save
        // data, which is checked as "Skin2" below.
        H.Data.cars[0].currentSkin.Value = 2;
        GameController gc = H.Arena();
        // The "(Clone)" suffix is the name Unity gives an instantiated prefab.
        Assert.NotNull(GameObject.Find("Arena_0(Clone)"));
        Assert.Equal("Player", gc.player.name);
        Assert.Equal("Skin2", Skin(gc.player));
        Assert.Equal(3, gc.bots.Count);
        // Three different names, each one from the pool of five.
        Assert.Equal(3, gc.bots.Select(b => b.name).Distinct().Count());
        Assert.All(gc.bots, b => Assert.Contains(b.name, new[] { "Viper", "Hawk", "Blaze", "Razor", "Storm" }));
        Assert.All(gc.bots, b => Assert.Equal("Skin3", Skin(b)));
        // Turret ammo is asked for as infinite: loading a magazine leaves the reserve whole.
        Assert.All(Cars(gc), c => Assert.Equal(500, c.turelController.totalAmmo));

        // One second in, the countdown still runs, so the player can't drive and the turrets are
        // off.
        H.Step(1);
        Assert.False(gc.player.rccCarController.canControl);
        Assert.False(gc.bots[0].turelController.enabled);
        Text countdown = gc.countdown.GetComponent<CountdownWindow>().timerTxt;
        List<string> seen = new List<string>();
        // Records each new non-empty countdown text once, skipping repeats of the last one, until
        // the round's "Timer" object appears; the 10 s limit allows 500 frames of 0.02 s.
        H.Until(() =>
        {
            if (countdown.text != "" && (seen.Count == 0 || seen.Last() != countdown.text)) seen.Add(countdown.text);
            return GameObject.Find("Timer") != null;
        }, 10);
        Assert.Equal(new[] { "3", "2", "1", "START" }, seen);
        Assert.True(gc.player.rccCarController.canControl);
        Assert.True(gc.player.turelController.enabled);
        Assert.All(gc.bots, b => Assert.True(b.botMove.aiRig.enabled && b.turelController.enabled));

        AudioSource music = SoundMng.Instance.musicAudioSource;
        Assert.Equal("MusicArena0", music.clip.name);
        Assert.True(music.isPlaying);

        // Half health should reach the slider within 0.6 s; with precision 2 the comparison is on
        // values rounded to two decimals, so 0.5 counts as equal to 0.499 but not to 0.494.
        gc.player.curHp.Value = gc.player.maxHp / 2;
        H.Step(0.6f);
        Assert.Equal(0.5f, GameObject.Find("HealthBar").GetComponent<Slider>().value, 2);
    }

    // Turrets shoot the weakest car in range; kill +2, assist +1; respawn after 5 s, invulnerable; smoke; missile button.
    [Fact]
    public void Combat()
    {
        // Debug start builds the battle without the menu or a save, and its cars have 100 max
        // health, so 40 here is 40 %.
        H.Start(true);
        GameController gc = H.Gc;
        List<GameCar> cars = Cars(gc);
        GameCar weak = gc.bots[1];
        weak.curHp.Value = 40;
        Assert.True(Smoke(weak));
        Assert.False(Smoke(gc.bots[0]));
        // One car drives out of range and back: the others choose again.
        Vector3 home = gc.bots[2].transform.position;
        // Moving a car 100 units away for 5 frames and back makes the others choose a target
        // again, now with the weak car at 40 health.
        gc.bots[2].transform.position = home + Vector3.right * 100;
        H.Step(0.1f);
        gc.bots[2].transform.position = home;
        H.Step(0.1f);
        Assert.All(cars.Where(c => c != weak), c => Assert.Same(weak, c.target));

        // Waits out the countdown, so the turrets start firing.
        H.Race();
        H.Until(() => weak.IsDead.Value, 10);
        float died = Time.time;
        List<GameCar> others = cars.Where(c => c != weak).ToList();
        // Exactly one kill is credited among the other cars.
        Assert.Equal(1, others.Sum(c => c.carStatistic.destroyed));
        // Each car's total follows from kill +2 and assist +1: one kill and one assist give 2 × 1
        // + 1 = 3.
        Assert.All(others, c => Assert.Equal(2 * c.carStatistic.destroyed + c.carStatistic.assistance, c.carStatistic.totally));
        Assert.True(others.Sum(c => c.carStatistic.assistance) >= 1);
        Assert.False(weak.gameObject.activeSelf);

        MissileController missile = gc.player.missileController;
        // Fires only once the player's missile has locked on; one press leaves no missile loaded.
        H.Until(() => missile.target != null, 5);
        H.Click("btnMissile");
        Assert.Equal(0, missile.ammo);

        // Waits in real time because the respawn goes through UniRx's Delay, which the harness
        // runs on the wall clock; up to 8 s.
        H.Until(() => weak.gameObject.activeSelf, 8, true);
        Assert.True(Time.time - died >= 5);
        // A respawned car comes back at full health and invulnerable, with its smoke off.
        Assert.Equal(weak.maxHp, weak.curHp.Value);
        Assert.True(weak.invulnerability.Value);
        Assert.False(Smoke(weak));
        // It stands exactly on one of the resurrection points, and no other active car is within 2
        // units of it.
        Assert.Contains(gc.resurrectionPoints, p => p.position == weak.transform.position);
        Assert.DoesNotContain(others, c => c.gameObject.activeSelf && Vector3.Distance(c.transform.position, weak.transform.position) < 2);
        // Invulnerability has to end within 4 more real seconds; the 5 s respawn wait and the
        // invulnerable spell together take at least 8 s of game time.
        H.Until(() => !weak.invulnerability.Value, 4, true);
        Assert.True(Time.time - died >= 8);
    }

    // Pickups on free bonus points by the config's odds: speed for a while, first aid, missile, special missile.
    [Fact]
    public void Bonuses()
    {
        H.Menu();
        GameController gc = H.Arena();
        BonusController bonus = Object.FindObjectOfType<BonusController>();
        string[] kinds = { "probabilityFirstAid", "probabilityMissile", "probabilitySpeed", "probabilitySpesialMissile" };
        // Rounded to 3 decimals because each float becomes a double with float error, as 0.2f
        // does; the four odds add up to 1.
        Assert.Equal(new[] { 0.5, 0.25, 0.2, 0.05 }, kinds.Select(k => System.Math.Round(H.Get<float>(bonus, k), 3)));
        H.Race();
        // Only pickups change the cars from here: the weapons are off and every roll gives all four kinds.
        List<GameCar> cars = Cars(gc);
        // With turrets and missiles off and the special mode cleared, only pickups can change
        // health, missile counts or the special mode.
        foreach (GameCar car in cars)
        {
            car.turelController.enabled = car.missileController.enabled = false;
            car.missileController.isSpecialFire = false;
        }
        H.Step(1);
        // At 10 health any first aid shows as health above 10.
        foreach (GameCar car in cars) car.curHp.Value = 10;
        foreach (string k in kinds) H.Set(bonus, k, 1f);
        // Loaded plus reserve missiles, so a pickup shows as exactly one more than this.
        Dictionary<GameCar, int> missiles = cars.ToDictionary(c => c, c => c.missileController.ammo + c.missileController.totalAmmo);
        // Speed is read from the RCC controller's maxspeed for the player and from BotMove's
        // private defaultSpeed for bots; the thresholds 20 and 5 count as boosted.
        System.Func<GameCar, bool> fast = c => c.typeCar == GameCar.TypeCar.Player ? c.rccCarController.maxspeed > 20 : H.Get<float>(c.botMove, "defaultSpeed") > 5;
        H.Step(10);

        List<GameCar> aid = cars.Where(c => c.curHp.Value > 10).ToList();
        List<GameCar> special = cars.Where(c => c.missileController.isSpecialFire).ToList();
        List<GameCar> armed = cars.Where(c => c.missileController.ammo + c.missileController.totalAmmo == missiles[c] + 1).ToList();
        List<GameCar> sped = cars.Where(fast).ToList();
        Assert.Single(aid);
        // First aid adds 30 % of max health: with 100 max health, 10 becomes 40, compared to 3
        // decimals.
        Assert.Equal(10 + 0.3f * aid[0].maxHp, aid[0].curHp.Value, 3);
        Assert.Single(special);
        // Both the missile and the special missile pickups add one missile, so the car holding the
        // special missile is also among the two armed cars.
        Assert.Equal(2, armed.Count);
        Assert.Contains(special[0], armed);
        Assert.Single(sped);
        // Four pickups on four free points: each car got one.
        Assert.Equal(4, aid.Concat(armed).Concat(sped).Distinct().Count());

        // With every odd at 0 no new pickup is rolled, and within 15 s every speed boost has worn
        // off.
        foreach (string k in kinds) H.Set(bonus, k, 0f);
        H.Step(15);
        Assert.DoesNotContain(cars, c => fast(c));
    }

    // Bots attack, flee, roam and run three points, setting the AI motor and moving the navigation target.
    [Fact]
    public void Bots()
    {
        H.Start(true);
        GameController gc = H.Gc;
        GameCar bot = gc.bots[0];
        BotMove move = bot.botMove;
        // The object the bot's AI steers toward; the tests read its position and parent.
        Transform nav = GameObject.Find("target_bot_0").transform;
        // True only when the navigation target sits exactly on a bonus point.
        System.Func<bool> onBonusPoint = () => gc.bonusPoints.Any(p => p.position == nav.position);
        H.Step(0.5f);
        Assert.Equal(BotMove.TypeMove.Atack, move.TypeBotMove);
        Assert.True(bot.target.transform.position == nav.position);
        // Attacking uses a close-enough distance of 4; fleeing below sets it to 0.1.
        Assert.Equal(4f, move.aiRig.AI.Motor.DefaultCloseEnoughDistance);

        // Low on health against a healthy attacker, the bot may flee.
        bot.curHp.Value = 20;
        // Up to 20 hits of 0.1 from the player until the bot chooses to flee: at most 2 health
        // lost, so the bot stays alive above 18.
        for (int i = 0; i < 20 && move.TypeBotMove != BotMove.TypeMove.Flee; i++) bot.ApplyDamage(0.1f, gc.player);
        Assert.Equal(BotMove.TypeMove.Flee, move.TypeBotMove);
        // Fleeing clears the bot's targets and sends its navigation target to a bonus point.
        Assert.Empty(bot.targets);
        Assert.True(onBonusPoint());
        Assert.Equal(0.1f, move.aiRig.AI.Motor.DefaultCloseEnoughDistance);
        H.Step(1);
        Assert.Equal(BotMove.TypeMove.Flee, move.TypeBotMove);
        // First aid of 50 makes the bot stop fleeing and head for a bonus point; half a second
        // later it attacks again.
        bot.ApplyFirstAid(50);
        Assert.Equal(BotMove.TypeMove.MoveByBonusPoint, move.TypeBotMove);
        H.Step(0.5f);
        Assert.Equal(BotMove.TypeMove.Atack, move.TypeBotMove);

        // Roaming with a target, on its point: the bot attacks and its navigation target stays on the car.
        move.ClearNavigation();
        // Putting the bot on its navigation target counts as arriving there.
        bot.transform.position = nav.position;
        H.Until(() => move.TypeBotMove == BotMove.TypeMove.Atack, 1);
        // The navigation target is parented to the target car's transform, so it follows the car.
        Assert.Same(bot.target.transform, nav.parent);

        move.TypeBotMove = BotMove.TypeMove.Move_3BonusPoint;
        // Setting this mode puts the motor back to the bot's private default speed.
        Assert.Equal(H.Get<float>(move, "defaultSpeed"), move.aiRig.AI.Motor.DefaultSpeed);
        // Three rounds: each time the bot must still run three points with its navigation target
        // on a bonus point; it is placed there and stepped 0.25 s, and after the third it attacks.
        for (int i = 0; i < 3; i++)
        {
            Assert.Equal(BotMove.TypeMove.Move_3BonusPoint, move.TypeBotMove);
            Assert.True(onBonusPoint());
            bot.transform.position = nav.position;
            H.Step(0.25f);
        }
        Assert.Equal(BotMove.TypeMove.Atack, move.TypeBotMove);
        // The countdown has not ended yet, so the AI rig is still off; it turns on once Race has
        // waited the countdown out.
        Assert.False(move.aiRig.enabled);
        H.Race();
        Assert.True(move.aiRig.enabled);
    }

    // The timer counts down; at 0 or on the cheat button the cars are ranked, the reward paid and the popup shown.
    [Fact]
    public void RoundEnd()
    {
        H.Menu();
        GameController gc = H.Arena();
        // Shortens the round to 3 s through BattleStatistics' private field before it starts, so
        // the timer reads 00:03 down to 00:00.
        H.Set(gc.battleStatistics, "minTimeRound", 3);
        H.Race();
        // One kill gives 2 points, so the player's total is at least 2.
        gc.player.carStatistic.destroyed = 1;
        gc.player.carStatistic.totally = 2;
        Text timer = GameObject.Find("txtTimer").GetComponent<Text>();
        List<string> seen = new List<string>();
        // Records each new timer text once until the end popup appears, at most 5 s.
        H.Until(() =>
        {
            if (timer.text != "" && (seen.Count == 0 || seen.Last() != timer.text)) seen.Add(timer.text);
            return GameObject.Find("PopupEndRace(Clone)") != null;
        }, 5);
        Assert.Equal(new[] { "00:03", "00:02", "00:01", "00:00" }, seen);
        H.Step(0.1f);
        BattleStatistics.PlayerOnEndRace end = gc.battleStatistics.playerOnEndRace;
        List<CarStatistic> ranked = gc.battleStatistics.cars;
        // The statistics list is ranked by total, highest first.
        Assert.Equal(ranked.OrderByDescending(c => c.totally).Select(c => c.totally), ranked.Select(c => c.totally));
        // The place is a zero-based index into that ranking; the popup shows it plus one.
        Assert.Equal(ranked.IndexOf(gc.player.carStatistic), end.place);
        Assert.True(end.battleReward >= 50);
        // The save is fresh from Menu, so money equals just this reward.
        Assert.Equal(end.battleReward, H.Data.money.Value);
        string[] shown = H.Shown();
        Assert.Contains("txtDestroyed: " + end.destroyed, shown);
        Assert.Contains("txtAssistance: " + end.assistance, shown);
        Assert.Contains("txtTotal: " + end.totally, shown);
        Assert.Contains("txtPlace: " + (end.place + 1), shown);
        Assert.Contains("txtMoney: " + end.battleReward, shown);
        // The round has ended, so the player's turret is off.
        Assert.False(gc.player.turelController.enabled);

        int money = H.Data.money.Value;
        H.Click("btnEndRestart");
        // Restart loads the arena again, seen as a new GameController instance.
        H.Until(() => H.Gc != null && H.Gc != gc, 5);
        H.Race();
        // The cheat ends the round at once with fixed figures: 100 kills and 100 assists give a
        // total of 2 × 100 + 100 = 300, first place and a reward of 22500.
        H.Click("btnCheat");
        Assert.Contains("txtDestroyed: 100", H.Shown());
        Assert.Contains("txtAssistance: 100", H.Shown());
        Assert.Contains("txtTotal: 300", H.Shown());
        Assert.Contains("txtPlace: 1", H.Shown());
        Assert.Contains("txtMoney: 22500", H.Shown());
        // The reward is added to the money there was before.
        Assert.Equal(money + 22500, H.Data.money.Value);
    }

    // Pause stops the round and mutes the music, shows the controls (current one disabled, choice saved);
    // resume, restart, menu, shop.
    [Fact]
    public void Pause()
    {
        H.Menu();
        GameController gc = H.Arena();
        H.Race();
        AudioSource music = SoundMng.Instance.musicAudioSource;
        // A snapshot of the round: the timer lines on screen followed by every car's health; it
        // must not change while paused.
        System.Func<string> round = () => string.Join(" ", H.Shown().Where(l => l.StartsWith("txtTimer")))
            + string.Join(" ", gc.bots.Append(gc.player).Select(c => c.curHp.Value));
        H.Click("btnPause");
        string paused = round();
        H.Step(3);
        Assert.Equal(paused, round());
        Assert.True(music.mute);
        // The control in use, arrows, is shown disabled; choosing the wheel stores 2 in the save
        // data and turns on RCC's steering-wheel setting.
        Assert.Contains("[btnArrows] disabled", H.Shown());
        Assert.Contains("[btnWheel]", H.Shown());
        H.Click("btnWheel");
        Assert.Equal(2, H.Data.typeControl);
        Assert.True(RCC_Settings.Instance.useSteeringWheelForSteering);
        Assert.Contains("[btnWheel] disabled", H.Shown());
        Assert.Contains("[btnArrows]", H.Shown());
        // Resume hides the pause popup and unmutes the music, and two seconds later the snapshot
        // has changed.
        H.Click("btnResume");
        Assert.DoesNotContain("txtPauseTitle: PAUSE", H.Shown());
        Assert.False(music.mute);
        H.Step(2);
        Assert.NotEqual(paused, round());

        H.Click("btnPause");
        H.Click("btnRestart");
        H.Until(() => H.Gc != null && H.Gc != gc, 5);
        Assert.Equal("Game_0", H.Scene);
        // Restart also wrote the wheel choice to gameData.json in the save folder.
        Assert.Contains("\"typeControl\":2", File.ReadAllText(Path.Combine(H.Dir, "gameData.json")));
        H.Race();
        H.Click("btnPause");
        // After the restart the wheel is still the disabled choice.
        Assert.Contains("[btnWheel] disabled", H.Shown());
        H.Click("btnMenu");
        H.Until(() => H.Scene == "Menu", 5);
        H.Step(0.5f);
        // The menu button leads to the main menu with its play button.
        Assert.Contains("[btnPlay]", H.Shown());

        H.Arena();
        H.Click("btnPause");
        // From pause, the shop button leads to the menu with the shop open instead of the main
        // page.
        H.Click("btnShop");
        H.Until(() => H.Scene == "Menu", 5);
        H.Step(0.5f);
        Assert.Contains("[btnShopBack]", H.Shown());
        Assert.DoesNotContain("[btnPlay]", H.Shown());
    }

    // Tutorial pages 0 to 4 each show once across runs, when GameController asks.
    [Fact]
    public void Tutorial()
    {
        H.Menu();
        GameController gc = H.Arena();
        H.Race();
        // Reads from H.Gc at each call, so after the restart it looks at the new controller's
        // pages.
        System.Func<int, bool> page = i => H.Gc.tutorial.pages[i].activeSelf;
        Assert.True(page(0));
        Assert.False(page(1));
        H.Click("btnTutorialClose0");
        Assert.False(page(0));
        // Health at 40 % of the maximum shows page 1.
        gc.player.curHp.Value = gc.player.maxHp * 0.4f;
        Assert.True(page(1));
        // Invulnerability leads to page 2, awaited in real time.
        gc.player.invulnerability.Value = true;
        H.Until(() => page(2), 2, true);
        // The cheat ends the round, which shows page 3 while page 4 stays hidden.
        H.Click("btnCheat");
        H.Until(() => page(3), 2, true);
        Assert.False(page(4));
        // True means a page still to be shown; after the first run only page 4 is left.
        Assert.Equal(new[] { false, false, false, false, true }, H.Data.showTutorial);

        H.Click("btnEndRestart");
        H.Until(() => H.Gc != null && H.Gc != gc, 5);
        gc = H.Gc;
        // A 1 s round for the second run.
        H.Set(gc.battleStatistics, "minTimeRound", 1);
        H.Race();
        // Pages 0 and 1 were shown in the first run, so they stay hidden now, even at 40 % health.
        Assert.False(page(0));
        gc.player.curHp.Value = gc.player.maxHp * 0.4f;
        Assert.False(page(1));
        // Every bot scores 10 before the round ends; at its end page 4 shows and page 3 does not.
        foreach (GameCar bot in gc.bots) bot.carStatistic.totally = 10;
        H.Until(() => page(4), 4, true);
        Assert.False(page(3));
        // All five pages have now been shown, and the save file holds that too.
        Assert.All(H.Data.showTutorial, Assert.False);
        Assert.Contains("\"showTutorial\":[false,false,false,false,false]", File.ReadAllText(Path.Combine(H.Dir, "gameData.json")));
    }

    // Click, buy, boom and end-race sounds and each scene's music go through SoundMng to the audio sources.
    [Fact]
    public void Sound()
    {
        H.Menu();
        SoundMng sound = SoundMng.Instance;
        // True once a clip of that name has gone through the sound source.
        System.Func<string, bool> played = n => SoundMng.Instance.soundAudioSource.played.Any(c => c.name == n);
        Assert.Equal("MusicMenu", sound.musicAudioSource.clip.name);
        Assert.True(sound.musicAudioSource.isPlaying);
        H.Click("btnShop");
        Assert.True(played("Click"));
        Assert.False(played("Buy"));
        // With money set to 100 the missile purchase goes through and plays Buy.
        H.Data.money.Value = 100;
        H.Click("btnBuyMissile");
        Assert.True(played("Buy"));
        H.Click("btnShopBack");

        H.Arena();
        // The menu music stops on entering the arena; the arena's own music plays once the round
        // starts.
        Assert.False(sound.musicAudioSource.isPlaying);
        H.Race();
        Assert.Equal("MusicArena0", SoundMng.Instance.musicAudioSource.clip.name);
        Assert.False(played("Boom"));
        H.Step(1.5f);
        // The missile, fired after 1.5 s of the round, must make Boom play within 3 s.
        H.Click("btnMissile");
        H.Until(() => played("Boom"), 3);
        Assert.False(played("EndRace"));
        // The cheat ends the round, which plays EndRace.
        H.Click("btnCheat");
        Assert.True(played("EndRace"));
    }

    // Debug builds the battle alone: the test car, no save, default tuning; it runs to its end popup.
    [Fact]
    public void DebugBattle()
    {
        H.Start(true);
        GameController gc = H.Gc;
        Assert.Equal("Game_0", H.Scene);
        Assert.True(gc.isDebug);
        // Debug runs without the save system.
        Assert.True(SaverGameData.Instance == null);
        // Default tuning: 100 health, turret damage 5 and a magazine of 30.
        Assert.Equal(100, gc.player.maxHp);
        Assert.Equal(5, gc.player.turelController.ammoDamage);
        Assert.Equal(30, gc.player.turelController.magzineSize);
        Assert.Equal(100, gc.bots[0].maxHp);
        // Allows up to 130 s of game time; the round itself lasts more than 120 s.
        H.Until(() => GameObject.Find("PopupEndRace(Clone)") != null, 130);
        H.Step(0.1f);
        Assert.True(Time.time > 120);
        BattleStatistics.PlayerOnEndRace end = gc.battleStatistics.playerOnEndRace;
        Assert.Contains("txtPlace: " + (end.place + 1), H.Shown());
        Assert.Contains("txtMoney: " + end.battleReward, H.Shown());
        // Nothing was written to the save folder.
        Assert.Empty(Directory.GetFiles(H.Dir));
    }
}
