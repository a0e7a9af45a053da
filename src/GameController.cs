/*
 * Sets up and runs one battle round in a Unity scene. Awake picks an arena index (from saved data,
 * or 0 in debug mode) and instantiates that arena. It keeps only the matching spawn and bonus
 * point groups, then spawns the player and up to numBots bots and scales their stats from saved
 * upgrade levels. Start wires the camera, the control scheme, the health bar and the tutorial
 * subscriptions, then freezes every car until StartRace releases them; EndRace and LoadScene
 * freeze them again. The roundFinished flag is shared state: once true it stops resurrection
 * polling and shows the end-of-round tutorial page.
 */
using DG.Tweening;
using RAIN.Core;
using RAIN.Serialization;
using System;
using System.Collections.Generic;
using System.Linq;
using UniRx;
using UnityEngine;
using UnityEngine.UI;

public class GameController : Singleton<GameController> {

    [Header("Settings Scenes")]
    public bool isDebug;
    [HideInInspector]
    public float fadeDuration = 0.5f;
    public string nameMenuScene = "Menu";
    public string nameGameScene = "Game_0";

    [SerializeField]
    private List<GameObject> arenas;

    [Header("Lists Points")]
    [SerializeField]
    private List<GameObject> resurrectionPointsGOList;
    [SerializeField]
    private List<GameObject> bonusPointsGOList;

    [HideInInspector]
    public List<Transform> resurrectionPoints;
    [HideInInspector]
    public List<Transform> bonusPoints;

    [Header("Cars")]
    [SerializeField]
    private List<GameCar> gameCarPrefabs;

    /// <summary>
    /// InitCars places bots on resurrection points 1 through numBots, so the active arena's
    /// resurrection group needs at least numBots + 1 child points, and names needs at least numBots
    /// + 1 entries.
    /// </summary>
    [Range(0, 7)]
    [SerializeField]
    private int numBots;
    [HideInInspector]
    public GameCar player;
    [HideInInspector]
    public List<GameCar> bots;

    [Header("Popup Panels")]
    public GameObject popupPause;
    public GameObject popupEndRace;
    public GameObject countdown;
    [Space(10)]
    public Tutorial tutorial;

    /// <summary>
    /// InitCars consumes this list: the player takes the first entry, bots take shuffled remaining
    /// entries one each, and the list is then cleared.
    /// </summary>
    public List<string> names;

    [Header("For Player")]
    [SerializeField]
    private Slider playerHealth;

    public RectTransform aimMissile;
    /// <summary>
    /// Set true by EndRace and LoadScene; Resurrection polling stops and the end-of-round tutorial
    /// subscriptions fire on that change.
    /// </summary>
    public BoolReactiveProperty roundFinished = new BoolReactiveProperty(false);

    [Header("Bots")]
    public int numMissilesBotOnStart = 3;

    [HideInInspector]
    public BattleStatistics battleStatistics;
    private SaverGameData saverGameData;
    [HideInInspector]
    public RCC_Camera rccCamera;

    /// <summary>
    /// Prefab index used for the player car when isDebug is set.
    /// </summary>
    private int idTestCar;

    /// <summary>
    /// Disposed in LoadScene before the scene changes; the subscriptions made in this class are
    /// tied to the component with AddTo(this) instead.
    /// </summary>
    public CompositeDisposable disposables = new CompositeDisposable();

    protected override void Awake() {
        base.Awake();
        // -1 means no arena chosen; in debug mode with an empty arenas list it stays -1, nothing
        // is instantiated, and the point groups fall back to index 0.
        var idArena = -1;
        battleStatistics = GetComponent<BattleStatistics>();

        if (!isDebug) {
            saverGameData = PersistentSingleton<SaverGameData>.Instance;
            idArena = saverGameData.currentLocation;
            LANRIDORFlurry.Instance.pSetEventStr("Start Level " + saverGameData.gameData.locations[saverGameData.currentLocation].name);
        } else if (arenas.Count > 0) {
            idArena = 0;
        }

        if (idArena > -1) {
            Instantiate(arenas[idArena]);
        } else {
            idArena = 0;
        }

        // resurrectionPointsGOList and bonusPointsGOList must both have an entry at idArena.
        SetArenasPoints(resurrectionPointsGOList[idArena], bonusPointsGOList[idArena]);

        // Point groups of other arenas are destroyed so only the active arena's points remain, and
        // the matching group is switched on.
        foreach (var item in resurrectionPointsGOList.Enumerated()) {
            if (item.index != idArena) {
                Destroy(item.item);
            } else {
                item.item.SetActive(true);
            }
        }

        foreach (var item in bonusPointsGOList.Enumerated()) {
            if (item.index != idArena) {
                Destroy(item.item);
            } else {
                item.item.SetActive(true);
            }
        }

        // Must run after SetArenasPoints, because spawning reads resurrectionPoints.
        InitCars();
    }

    /// <summary>
    /// GetComponentsInChildren also returns the root's own Transform, hence the filter; a random
    /// sort key shuffles the spawn points. Each point is then turned to face the group root,
    /// flattened onto the horizontal plane. Example: point at (10,5,0) and root at (0,0,0) give
    /// direction (-10,-5,0), which projects to (-10,0,0), so the car faces -X. Bonus points keep
    /// hierarchy order.
    /// </summary>
    private void SetArenasPoints(GameObject resurrectionPointsGO, GameObject bonusPointsGO) {
        resurrectionPoints = resurrectionPointsGO.GetComponentsInChildren<Transform>().Where(x => x != resurrectionPointsGO.transform).OrderBy(_ => UnityEngine.Random.value).ToList();
        foreach (var item in resurrectionPoints) {
            item.rotation = Quaternion.LookRotation(Vector3.ProjectOnPlane(resurrectionPointsGO.transform.position - item.transform.position, Vector3.up));
        }

        bonusPoints = bonusPointsGO.GetComponentsInChildren<Transform>().Where(x => x != bonusPointsGO.transform).ToList();
    }

    private void InitCars() {

        // The player always spawns on the first shuffled resurrection point.
        player = Instantiate(!isDebug ? gameCarPrefabs[saverGameData.gameData.currentCar.Value] : gameCarPrefabs[idTestCar], resurrectionPoints[0].position, resurrectionPoints[0].rotation).GetComponent<GameCar>();
        player.typeCar = GameCar.TypeCar.Player;
        player.carStatistic.typeCar = GameCar.TypeCar.Player;
        // The name is taken in list order before the shuffle and removed so bots don't reuse it;
        // Remove drops only the first match, so a duplicate name can still reach a bot.
        player.gameObject.name = names.First();
        names.Remove(player.gameObject.name);
        battleStatistics.cars.Add(player.carStatistic);

        bots = new List<GameCar>();
        names = names.OrderBy(_ => UnityEngine.Random.value).ToList();
        for (int i = 1; i <= numBots; i++) {
            // Each bot gets a random prefab, with repeats allowed, and takes spawn point i.
            var bot = Instantiate(gameCarPrefabs.OrderBy(_ => UnityEngine.Random.value).First(), resurrectionPoints[i].position, resurrectionPoints[i].rotation).GetComponent<GameCar>();
            bot.typeCar = GameCar.TypeCar.Bot;
            bot.carStatistic.typeCar = GameCar.TypeCar.Bot;
            bot.gameObject.name = names.First();
            names.Remove(bot.gameObject.name);
            bots.Add(bot);
            battleStatistics.cars.Add(bot.carStatistic);
        }
        names.Clear();

        // Stats are only applied outside debug mode; in debug the cars keep their prefab values.
        if (!isDebug) {
            var curData = saverGameData.gameData.cars[saverGameData.gameData.currentCar.Value];
            var hpTierStart = saverGameData.dataHealthPlayer.healthStart + saverGameData.dataHealthPlayer.healthStep * curData.health;
            // Upgrade levels of 2 or less count double. Example with rechargeStep 5: level 1 gives
            // 2*5*1 = 10, level 4 gives 5*4 = 20, added to rechargeStart. The same rule is used
            // for the turret damage and both missile tiers below.
            var rtTierStep = curData.turelRechargeSpeed <= 2 ? 2 * saverGameData.dataTurelPlayer.rechargeStep * curData.turelRechargeSpeed : saverGameData.dataTurelPlayer.rechargeStep * curData.turelRechargeSpeed;
            var rtTierStart = saverGameData.dataTurelPlayer.rechargeStart + rtTierStep;
            var dtTierStep = curData.turelDamage <= 2 ? 2 * saverGameData.dataTurelPlayer.damageStep * curData.turelDamage : saverGameData.dataTurelPlayer.damageStep * curData.turelDamage;
            var dtTierStart = saverGameData.dataTurelPlayer.damageStart + dtTierStep;
            var rmTierStep = curData.missileRechargeSpeed <= 2 ? 2 * saverGameData.dataMissilePlayer.rechargeStep * curData.missileRechargeSpeed : saverGameData.dataMissilePlayer.rechargeStep * curData.missileRechargeSpeed;
            var rmTierStart = saverGameData.dataMissilePlayer.rechargeStart + rmTierStep;
            var dmTierStep = curData.missileDamage <= 2 ? 2 * saverGameData.dataMissilePlayer.damageStep * curData.missileDamage : saverGameData.dataMissilePlayer.damageStep * curData.missileDamage;
            var dmTierStart = saverGameData.dataMissilePlayer.damageStart + dmTierStep;

            player.Init(curData.currentSkin.Value, hpTierStart, saverGameData.radiusAgrRange,
                saverGameData.dataTurelPlayer.cartridge, saverGameData.dataTurelPlayer.speed, rtTierStart, dtTierStart, saverGameData.speedBullet, 500, true,
                saverGameData.dataMissilePlayer.cartridge, saverGameData.dataMissilePlayer.speed, rmTierStart, dmTierStart, saverGameData.speedMissile, saverGameData.gameData.missileCount.Value, false);

            // Bot stats grow linearly with the upgradesCount of the player's current car. Example:
            // healthStart 100, healthStep 10, upgradesCount 3 give 130.
            hpTierStart = saverGameData.dataHealthBot.healthStart + saverGameData.dataHealthBot.healthStep * curData.upgradesCount;
            rtTierStart = saverGameData.dataTurelBot.rechargeStart + saverGameData.dataTurelBot.rechargeStep * curData.upgradesCount;
            dtTierStart = saverGameData.dataTurelBot.damageStart + saverGameData.dataTurelBot.damageStep * curData.upgradesCount;
            dmTierStart = saverGameData.dataMissileBot.damageStart + saverGameData.dataMissileBot.damageStep * curData.upgradesCount;
            foreach (var item in bots) {
                // Inside this branch isDebug is false, so bots get a random skin (Random.Range
                // excludes the upper bound, giving 0..Count-1) unless showTutorial[0] is true, in
                // which case they all use the last skin.
                var skin = isDebug || !saverGameData.gameData.showTutorial[0] ? UnityEngine.Random.Range(0, curData.skins.Count) : curData.skins.Count - 1;
                // Bots start with numMissilesBotOnStart missiles rather than the saved player
                // missile count.
                item.Init(skin, hpTierStart, saverGameData.radiusAgrRange,
                    saverGameData.dataTurelBot.cartridge, saverGameData.dataTurelBot.speed, rtTierStart, dtTierStart, saverGameData.speedBullet, 500, true,
                    saverGameData.dataMissileBot.cartridge, saverGameData.dataMissileBot.rechargeStart, saverGameData.dataMissileBot.rechargeStep, dmTierStart, saverGameData.speedMissile, numMissilesBotOnStart, false);
            }
        }
    }
    private void Start() {
        if (!isDebug) {
            // Saves, fades the screen in and restores the saved control scheme; debug mode uses
            // scheme 0.
            saverGameData.SaveGame();
            saverGameData.FaderOn(false, fadeDuration, null);
            ChangeControl(saverGameData.gameData.typeControl);
        } else {
            ChangeControl(0);
        }

        RCC_Settings.Instance.behaviorType = RCC_Settings.BehaviorType.SemiArcade;
        rccCamera = FindObjectOfType<RCC_Camera>();
        // A CamConfig on the player car overrides the camera's distance and height.
        var camConfig = player.GetComponent<CamConfig>();
        if (rccCamera) {
            if (camConfig) {
                rccCamera.SetPlayerCar(player.gameObject, camConfig.distance, camConfig.height);
            } else {
                rccCamera.SetPlayerCar(player.gameObject);
            }
        }

        //Subscribe
        player.curHp
            .Subscribe(x => {
                // The running tween is killed first so rapid hits don't leave tweens fighting over
                // the slider; the value is normalised to 0..1 by maxHp.
                playerHealth.DOKill();
                playerHealth.DOValue(x / player.maxHp, 0.5f);
            })
            .AddTo(this);

        // This and the next subscription are mutually exclusive on place: place 3 or worse shows
        // page 4, places 1 and 2 show page 3. Each fires once, 1 s after the round ends, on a
        // timer that ignores timeScale so it still runs while the game is paused.
        roundFinished
            .Where(x => x)
            .Where(_ => battleStatistics.playerOnEndRace.place >= 3)
            .Take(1)
            .Delay(TimeSpan.FromSeconds(1d), Scheduler.MainThreadIgnoreTimeScale)
            .Subscribe(__ => {
                tutorial.ShowPage(4);
            }).AddTo(this);

        roundFinished
            .Where(x => x)
            .Where(_ => battleStatistics.playerOnEndRace.place < 3)
            .Take(1)
            .Delay(TimeSpan.FromSeconds(1d), Scheduler.MainThreadIgnoreTimeScale)
            .Subscribe(__ => {
                tutorial.ShowPage(3);
            }).AddTo(this);

        // The first time the player becomes invulnerable (after a respawn), page 2 shows after 1 s
        // of scaled time.
        player.invulnerability
            .Where(x => x)
            .Take(1)
            .Delay(TimeSpan.FromSeconds(1d))
            .Subscribe(_ => {
                tutorial.ShowPage(2);
            }).AddTo(this);

        // Fires once, the first time player health falls below half of maxHp.
        player.curHp
            .Where(x => x < player.maxHp * 0.5f)
            .Take(1)
            .Subscribe(_ => {
                tutorial.ShowPage(1);
            }).AddTo(this);

        // One tick after fadeDuration, the cars are frozen, the first tutorial page and the
        // countdown are shown, and the location's music starts (track index is location + 1).
        Observable
            .Interval(TimeSpan.FromSeconds(fadeDuration))
            .Take(1)
            .Subscribe(_ => {
                CanMove(false);
                tutorial.ShowPage(0);

                countdown.SetActive(true);
                if (!isDebug) {
                    Singleton<SoundMng>.Instance.PlayMusic(saverGameData.currentLocation + 1);
                }
            })
            .AddTo(this);
    }

    /// <summary>
    /// Every 0.1 s, while the round is running and the car is not at full health, tries the
    /// resurrection points in random order. A sphere of radius 2 is cast from 10 units above each
    /// point, over up to 20 units on the Cars layer. The first point with no car in the way
    /// receives the car at full health and invulnerable. Restoring curHp to maxHp ends the polling
    /// on the next tick; if every point is blocked, it retries on the next tick. A car already at
    /// full health is never respawned.
    /// </summary>
    public void Resurrection(GameCar car) {
        Observable
            .Interval(TimeSpan.FromSeconds(0.1f))
            .TakeWhile(_ => !roundFinished.Value)
            .TakeWhile(_ => car.curHp.Value != car.maxHp)
            .Subscribe(_ => {
                var resurrectionPointsInRandomOrder = resurrectionPoints.OrderBy(rnd => UnityEngine.Random.value).ToList();

                foreach (var item in resurrectionPointsInRandomOrder) {
                    var start = item.position + Vector3.up * 10f;
                    RaycastHit hit;
                    if (Physics.SphereCast(start, 2f, item.position - start, out hit, 20f, LayerMask.GetMask("Cars"))) { }
                    else {
                        car.curHp.Value = car.maxHp;
                        car.gameObject.transform.position = item.position;
                        car.gameObject.transform.rotation = item.rotation;
                        car.gameObject.SetActive(true);
                        car.invulnerability.Value = true;
                        if (car.typeCar == GameCar.TypeCar.Player) {
                            // Only the player's respawn resets the camera.
                            rccCamera.SetCameraSettings();
                        }

                        break;
                    }
                }

            })
            .AddTo(this);
    }

    /// <summary>
    /// The player is frozen through its car controller and weapons, bots through their AI rig and
    /// weapons.
    /// </summary>
    private void CanMove(bool isCan) {
        //Разморозка машин игроков
        player.rccCarController.canControl = isCan;
        player.turelController.enabled = isCan;
        player.missileController.enabled = isCan;
        player.rccCarController.handbrakeStart = !isCan ? 10000 : 0;

        foreach (var item in bots) {
            item.botMove.aiRig.enabled = isCan;
            item.turelController.enabled = isCan;
            item.missileController.enabled = isCan;
        }
    }

    public void StartRace() {
        // The countdown image fades to transparent and is hidden once the fade time has passed.
        StartCoroutine(HelpFade.FadeImage(countdown.GetComponent<Image>(), fadeDuration, new Color(0, 0, 0, 0)));

        Observable
            .Interval(TimeSpan.FromSeconds(fadeDuration))
            .Take(1)
            .Subscribe(_ => {
                countdown.SetActive(false);
            })
            .AddTo(this);

        CanMove(true);

        // Cars are released before statistics start.
        battleStatistics.RoundStart();
    }

    public void EndRace() {
        // Set first so resurrection polling stops and the tutorial subscriptions see the finished
        // round.
        roundFinished.Value = true;

        if (!isDebug) {
            saverGameData.gameData.money.Value += battleStatistics.playerOnEndRace.battleReward;
        }

        CanMove(false);
        OpenPopup(popupEndRace);


        Singleton<SoundMng>.Instance.PlaySound(SoundMng.SoundType.EndRace);
        GBNHZshow.Instance.Show("endrace");

        if (!isDebug) {
            // Places 1 and 2 count as a win, matching the tutorial's place threshold.
            var nameEvent = battleStatistics.playerOnEndRace.place > 2 ? "Lose Level " : "Win Level ";
            LANRIDORFlurry.Instance.pSetEventStr(nameEvent + saverGameData.gameData.locations[saverGameData.currentLocation].name);
        }
    }

    public void CheatEndRace() {
        player.carStatistic.destroyed = 100;
        player.carStatistic.assistance = 100;
        // With these values, totally = 100*2 + 100 = 300.
        player.carStatistic.totally = (player.carStatistic.destroyed * 2) + player.carStatistic.assistance;

        // Ends through battle statistics rather than calling EndRace directly.
        battleStatistics.RoundFinish();
    }

    #region Other

    public void OpenPopupPause() {
        GBNHZshow.Instance.Show("pause");
        Singleton<SoundMng>.Instance.PlaySound(SoundMng.SoundType.Click);
        OpenPopup(popupPause);
    }

    private void OpenPopup(GameObject go) {
        // Works on a new copy of the prefab, starting at zero scale.
        var popup = Instantiate(go);
        popup.SetActive(true);
        popup.transform.localScale = Vector3.zero;
        // Outside debug the popup goes under the persistent canvas, in debug under the scene
        // object "CanvasUI"; passing false keeps its local layout values.
        popup.transform.SetParent(!isDebug ? PersistentSingleton<SaverGameData>.Instance.Canvas.transform : GameObject.Find("CanvasUI").GetComponent<Canvas>().transform, false);
        popup.transform.SetAsLastSibling();
        // The popup is moved to the end and then back by 2 (1 in debug), so that many existing
        // siblings stay drawn above it. Example: with the popup at index 5, it moves to index 3.
        popup.transform.SetSiblingIndex(!isDebug ? popup.transform.GetSiblingIndex() - 2 : popup.transform.GetSiblingIndex() - 1);

        popup.GetComponent<PanelPopup>().Open();
    }

    public void LoadMenu(bool goInShop = false) {
        PersistentSingleton<SaverGameData>.Instance.goInShop = goInShop;
        LoadScene(nameMenuScene);
    }

    public void LoadRestart() {
        LoadScene(nameGameScene);
    }

    /// <summary>
    /// Order matters: the round is marked finished and the cars are frozen before subscriptions are
    /// disposed and data saved. The scene only changes after the fade-out completes, once all sound
    /// has stopped and the sound manager object is destroyed. SaverGameData is fetched here because
    /// the field stays null in debug mode.
    /// </summary>
    private void LoadScene(string idScene) {
        roundFinished.Value = true;
        CanMove(false);
        Destroy(tutorial.gameObject);
        disposables.Dispose();

        SaverGameData pSaverGameData = PersistentSingleton<SaverGameData>.Instance;
        pSaverGameData.SaveGame();

        pSaverGameData.FaderOn(true, fadeDuration, () => {
            DigitalRuby.SoundManagerNamespace.SoundManager.StopAll();
            Destroy(Singleton<SoundMng>.Instance.gameObject);
            LoadingManager.LoadScene(idScene);
        });
    }

    /// <summary>
    /// Index 0 uses neither the accelerometer nor the steering wheel, 1 the accelerometer and 2 the
    /// steering wheel; any other index changes nothing. The choice is saved only outside debug
    /// mode.
    /// </summary>
    public void ChangeControl(int index) {
        var rcc_s = RCC_Settings.Instance;

        if (!rcc_s) return;

        switch (index) {
            case 0:
                rcc_s.useAccelerometerForSteering = false;
                rcc_s.useSteeringWheelForSteering = false;
                if (!isDebug) {
                    saverGameData.gameData.typeControl = 0;
                }
                break;
            case 1:
                rcc_s.useAccelerometerForSteering = true;
                rcc_s.useSteeringWheelForSteering = false;
                if (!isDebug) {
                    saverGameData.gameData.typeControl = 1;
                }
                break;
            case 2:
                rcc_s.useAccelerometerForSteering = false;
                rcc_s.useSteeringWheelForSteering = true;
                if (!isDebug) {
                    saverGameData.gameData.typeControl = 2;
                }
                break;
        }
    }
    #endregion
}
