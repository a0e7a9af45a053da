// The game scene (one per location) as the project's scene holds it: controller, pools, car and bullet prefabs, HUD and popups (blank placeholder art).
using System.Collections.Generic;
using System.Linq;
using LANRIDOR.ProjectWT;
using MarchingBytes;
using RAIN.Core;
using UnityEngine;
using UnityEngine.UI;
using static Build;

static partial class Scenes
{
    // The cars stand on a circle of this radius: within each other's turret and missile range.
    const float PointsRadius = 5f;
    const int NumBots = 3;
    const float WeaponRange = 20f;

    public static void Game(string sceneName, bool debug)
    {
        // Each config entry is read by name from the sheet and parsed as JSON into a names list.
        // The cars list sets how many car prefabs there are, the skins count sets how many skin
        // materials every car gets, and the locations list sets the arenas, point groups and arena
        // music.
        var cars = JsonUtility.FromJson<SaverGameData.ConfigCars>(ConfigString("cars")).names;
        var skins = JsonUtility.FromJson<SaverGameData.ConfigSkins>(ConfigString("skins")).names;
        var locations = JsonUtility.FromJson<SaverGameData.ConfigLocations>(ConfigString("locations")).names;

        GameObject cameraGo = Go("Main Camera");
        cameraGo.transform.position = new Vector3(0, 15, -15);
        // LookRotation of the negated position points the camera at the world origin, the centre
        // of the points circle. From (0, 15, -15) it looks down at 45 degrees along +z.
        cameraGo.transform.rotation = Quaternion.LookRotation(-cameraGo.transform.position, Vector3.up);
        cameraGo.AddComponent<Camera>();
        cameraGo.AddComponent<RCC_Camera>();

        // Sound gets the config's location count, so the music list holds the menu track plus one
        // track per location. For example, three locations give four clips.
        Sound(locations.Count);

        // The HUD comes before the controller so it can be handed to it.
        GameObject canvasGo = Go("CanvasUI");
        canvasGo.AddComponent<Canvas>();
        canvasGo.GetComponent<RectTransform>().sizeDelta = new Vector2(1280, 720);
        Transform canvas = canvasGo.transform;

        Slider health = Go("HealthBar", canvas).AddComponent<Slider>();
        health.value = 1f;
        Image aim = Image("AimMissile", canvas);
        aim.gameObject.SetActive(false);

        GameObject missileGo = Go("MissilePlayerRun", canvas);
        Image ico = Image("icoMissile", missileGo.transform);
        Image bar = Image("barMissile", missileGo.transform);
        Text counter = Text("txtMissileCount", missileGo.transform);
        Button btnMissile = Button("btnMissile", missileGo.transform);
        // Build.Set reaches fields of any access, so the missile HUD's fields are filled by name.
        // A misspelt name throws ArgumentException at build time rather than leaving a field
        // empty.
        MissilePlayerRun missileRun = missileGo.AddComponent<MissilePlayerRun>();
        Set(missileRun, "ico", ico);
        Set(missileRun, "bar", bar);
        Set(missileRun, "counter", counter);
        Set(missileRun, "btn", btnMissile);
        Set(missileRun, "icoFire", Sprite("IcoFire"));
        Set(missileRun, "icoSearch", Sprite("IcoSearch"));

        // The timer starts inactive and is handed only to BattleStatistics below, through its
        // timerObject field.
        GameObject timer = Go("Timer", canvas, false);
        Text("txtTimer", timer.transform);

        GameObject countdown = Go("Countdown", canvas, false);
        countdown.AddComponent<Image>();
        CountdownWindow countdownWindow = countdown.AddComponent<CountdownWindow>();
        // The countdown window is inactive like the timer. It gets its text and a start value of 3
        // seconds here.
        countdownWindow.timerTxt = Text("txtCountdown", countdown.transform);
        countdownWindow.seconds = 3;

        GameObject tutorialGo = Go("Tutorial", canvas);
        Tutorial tutorial = tutorialGo.AddComponent<Tutorial>();
        tutorial.pages = new List<GameObject>();
        for (int i = 0; i < 5; i++)
        {
            // The loop variable i is shared by every iteration, so each lambda captures its own
            // copy. Capturing i directly would make every close button call ClosePage(5).
            int id = i;
            GameObject page = Go("TutorialPage" + i, tutorialGo.transform, false);
            // Placeholder text: the pages' art is not part of the scripts.
            Text("txtTutorial" + i, page.transform, "TUTORIAL PAGE " + i);
            // These close buttons belong to the scene, not a prefab, so a direct listener on the
            // tutorial instance is enough.
            Button("btnTutorialClose" + i, page.transform, () => tutorial.ClosePage(id));
            tutorial.pages.Add(page);
        }

        // The controller: it places the arena and spawns the cars in its Awake.
        GameObject controllerGo = Go("GameController");
        GameController gc = controllerGo.AddComponent<GameController>();
        BattleStatistics statistics = controllerGo.AddComponent<BattleStatistics>();
        Set(statistics, "timerObject", timer);
        // debug comes from Host.Setup, which in debug loads Game_0 directly instead of starting
        // from the first scene.
        gc.isDebug = debug;
        // sceneName is the name this builder was registered under in Host.Setup, for example
        // "Game_0".
        gc.nameGameScene = sceneName;
        gc.nameMenuScene = "Menu";
        // The same NumBots constant sizes the point groups and each car's rig list at NumBots + 1
        // = 4 entries, so the three counts change together.
        Set(gc, "numBots", NumBots);
        gc.names = new List<string> { "Player", "Viper", "Hawk", "Blaze", "Razor", "Storm" };
        // The indexed Select names each arena and point group by its location index, so position i
        // of each list belongs to location i. When the field is a List<T> or T[], Build.Set
        // enumerates the query once and copies the results into a new collection of that type.
        Set(gc, "arenas", locations.Select((l, i) => Arena(i, l)));
        Set(gc, "resurrectionPointsGOList", locations.Select((l, i) => Points("ResurrectionPoints_" + i, "Point")));
        Set(gc, "bonusPointsGOList", locations.Select((l, i) => Points("BonusPoints_" + i, "BonusPoint")));
        // Every car prefab gets skins.Count skin materials, whatever the car. Position in the list
        // follows the config's car order.
        Set(gc, "gameCarPrefabs", cars.Select(c => Car(c, skins.Count)));
        Set(gc, "playerHealth", health);
        gc.aimMissile = aim.rectTransform;
        gc.countdown = countdown;
        gc.tutorial = tutorial;
        // The popups are prefabs, so their buttons are wired with ClickWire and a clone calls its
        // own PanelPopup instead of the prefab's.
        gc.popupPause = PopupPause();
        gc.popupEndRace = PopupEndRace();

        // These HUD buttons are scene objects, so they bind straight to this controller instance.
        // Host's "click btnPause" invokes this listener.
        Button("btnPause", canvas, gc.OpenPopupPause);
        Button("btnCheat", canvas, gc.CheatEndRace);
        // The tutorial pages draw above the HUD buttons.
        tutorialGo.transform.SetAsLastSibling();

        Go("BonusController").AddComponent<BonusController>();

        EasyObjectPool pool = Go("EasyObjectPool").AddComponent<EasyObjectPool>();
        // Each PoolInfo pairs a pool name with its prefab and a poolSize. For example, 20 turret
        // bullets but only 4 missiles and 4 pickups.
        pool.poolInfo = new List<PoolInfo>
        {
            Pool("BonusItem", BonusItemPrefab(), 4),
            Pool("TurelBullet", TurelBulletPrefab(), 20),
            Pool("MissileBullet", MissileBulletPrefab(), 4),
            Pool("TurretBulletHit", Effect("TurretBulletHit"), 10),
            Pool("MissileBulletHit", Effect("MissileBulletHit"), 4),
        };
    }

    static string ConfigString(string name)
    {
        // First throws InvalidOperationException when no row of the "battle" sheet's "stringVars"
        // has this name, so a missing config entry stops the scene build.
        return LANRIDORCloud.ReadSheet<SaverGameData.ConfigVarsString>("battle", "stringVars").First(x => x.name == name).value;
    }

    // A blank arena of one location.
    static GameObject Arena(int index, string name)
    {
        GameObject arena = EngineLoop.CreatePrefab("Arena_" + index);
        // The ground child carries the location's name while the arena itself is named by index.
        Go("Ground_" + name, arena.transform);
        return arena;
    }

    // A group of numBots + 1 points on a circle; the spawn and bonus groups share the positions.
    static GameObject Points(string group, string point)
    {
        GameObject root = Go(group);
        for (int i = 0; i <= NumBots; i++)
        {
            // The points are spread evenly. With NumBots = 3 there are 4 points at angles 0, π/2,
            // π and 3π/2, giving (0,0,5), (5,0,0), (0,0,-5) and (-5,0,0). The farthest pair is 10
            // apart, inside the 20 weapon range.
            float angle = i * 2f * Mathf.PI / (NumBots + 1);
            Go(point + i, root.transform).transform.localPosition = new Vector3(Mathf.Sin(angle), 0, Mathf.Cos(angle)) * PointsRadius;
        }
        return root;
    }

    // A car prefab. Its body collider is on the root (layer Cars): the missile's ray must hit the
    // target car's own object for a bot to fire.
    static GameCar Car(string name, int skins)
    {
        GameObject root = EngineLoop.CreatePrefab("Car_" + name);
        // NameToLayer finds "Cars" only because Host.Setup named layer 8 first, so Setup must run
        // before any game scene is built.
        root.layer = LayerMask.NameToLayer("Cars");

        GameObject body = Go("Body", root.transform);
        Renderer bodyRenderer = body.AddComponent<Renderer>();
        bodyRenderer.sharedMaterials = new[] { Material("Body"), Material("Glass") };

        GameObject detectorGo = Go("Detector", root.transform);
        detectorGo.layer = LayerMask.NameToLayer("Detector");
        SphereCollider detector = detectorGo.AddComponent<SphereCollider>();
        detector.isTrigger = true;
        // The trigger radius equals WeaponRange, the same range given to the turret and the
        // missile, so a car is detected exactly as far out as it can be shot.
        detector.radius = WeaponRange;

        GameObject wheelsBot = Go("WheelsCollidersBot", root.transform);
        GameObject wheelsPlayer = Go("WheelsCollidersPlayer", root.transform);

        // The turret turns towards its target; the muzzle is out of the car's own body.
        GameObject turel = Go("Turel", root.transform);
        turel.transform.localPosition = new Vector3(0, 0.5f, 0);
        Transform turelMuzzle = Go("TurelMuzzle", turel.transform).transform;
        // The muzzle sits at (0, 0.5, 1.5) from the root, about 1.58 from its centre. That is
        // outside the root's radius-1 body sphere, so a spawned bullet doesn't start inside its
        // own car.
        turelMuzzle.localPosition = new Vector3(0, 0, 1.5f);
        TurelController turelController = turel.AddComponent<TurelController>();
        turelController.range = WeaponRange;
        Set(turelController, "muzzle", turelMuzzle);

        GameObject missile = Go("Missile", root.transform);
        missile.transform.localPosition = new Vector3(0, 0.7f, 0);
        GameObject rayStart = Go("RaycastStartPoint", missile.transform);
        // The ray start point carries a LineRenderer, while the aim and reload data go to
        // MissileController below.
        rayStart.AddComponent<LineRenderer>();
        ParticleSystem missileMuzzle = Go("MissileMuzzle", missile.transform).AddComponent<ParticleSystem>();
        // The missile muzzle sits at (0, 0.7, 1.5), about 1.66 from the root's centre, also clear
        // of the radius-1 body collider.
        missileMuzzle.transform.localPosition = new Vector3(0, 0, 1.5f);
        // The visual missile turret hangs under Body, not under the Missile object whose
        // controller turns it.
        Transform visualTurel = Go("VisualMissileTurel", body.transform).transform;
        missile.AddComponent<AudioSource>();
        MissileController missileController = missile.AddComponent<MissileController>();
        missileController.range = WeaponRange;
        missileController.raycastStartPoint = rayStart.transform;
        missileController.fxsFire = new List<ParticleSystem> { missileMuzzle };
        missileController.visualTurels = new List<Transform> { visualTurel };
        missileController.fire = Clip("MissileFire");
        missileController.reload = Clip("MissileReload");
        missileController.outOfAmmo = Clip("MissileOutOfAmmo");

        // Smoke and resurrection effects start inactive. The car receives them as fields: smoke
        // inside an array, resurrection as the object itself.
        ParticleSystem smoke = Go("SmokeDamage", root.transform, false).AddComponent<ParticleSystem>();
        GameObject resurrection = Go("FxResurrection", root.transform, false);
        resurrection.AddComponent<ParticleSystem>();

        GameObject botMoveGo = Go("BotMove", root.transform);
        BotMove botMove = botMoveGo.AddComponent<BotMove>();
        // Each car builds its own rig prefabs. With NumBots = 3 that is 4 per car, so two cars
        // make 8 rig prefabs in all.
        Set(botMove, "aiRigs", Enumerable.Range(0, NumBots + 1).Select(AiRig));

        Rigidbody rigidbody = root.AddComponent<Rigidbody>();
        SphereCollider bodyCollider = root.AddComponent<SphereCollider>();
        bodyCollider.radius = 1f;
        root.AddComponent<RCC_CarControllerV3>();
        root.AddComponent<CamConfig>();
        root.AddComponent<CarStatistic>();
        ChangerSkinCar changer = root.AddComponent<ChangerSkinCar>();
        // Skins are named Skin0 … Skin(n-1) by index. whereChangeSkin holds the same Body renderer
        // that carries the Body and Glass materials.
        Set(changer, "skins", Enumerable.Range(0, skins).Select(i => Material("Skin" + i)));
        Set(changer, "whereChangeSkin", new[] { bodyRenderer });

        GameCar car = root.AddComponent<GameCar>();
        car.body = body;
        car.wheelsCollidersBot = wheelsBot;
        car.wheelsCollidersPlayer = wheelsPlayer;
        car.turelController = turelController;
        car.missileController = missileController;
        car.detector = detector;
        Set(car, "fxSmokeDamage", new[] { smoke });
        Set(car, "fxResurrection", resurrection);
        return car;
    }

    static AIRig AiRig(int index)
    {
        // Each rig is a separate prefab object named by its index.
        return EngineLoop.CreatePrefab("AIRig_" + index).AddComponent<AIRig>();
    }

    static PoolInfo Pool(string name, GameObject prefab, int size)
    {
        return new PoolInfo { poolName = name, prefab = prefab, poolSize = size };
    }

    static GameObject TurelBulletPrefab()
    {
        GameObject root = EngineLoop.CreatePrefab("TurelBullet");
        // On the Bullet layer, Host.Setup keeps bullets from meeting pickups, detectors and other
        // bullets, so they collide with car bodies and the default layer.
        root.layer = LayerMask.NameToLayer("Bullet");
        GameObject visual = Go("VisualBody", root.transform, false);
        visual.AddComponent<Renderer>();
        TurelBullet bullet = root.AddComponent<TurelBullet>();
        // The bullet is given the root's own Rigidbody and a 0.1-radius sphere collider; its
        // visual starts inactive.
        bullet.rgdBody = root.AddComponent<Rigidbody>();
        root.AddComponent<SphereCollider>().radius = 0.1f;
        bullet.visualBody = visual;
        return root;
    }

    static GameObject MissileBulletPrefab()
    {
        GameObject root = EngineLoop.CreatePrefab("MissileBullet");
        root.layer = LayerMask.NameToLayer("Bullet");
        Renderer body = Go("Body", root.transform).AddComponent<Renderer>();
        body.sharedMaterials = new[] { Material("Missile") };
        root.AddComponent<Rigidbody>();
        root.AddComponent<SphereCollider>().radius = 0.2f;
        MissileBullet missile = root.AddComponent<MissileBullet>();
        // The missile gets two skin materials, and the same Body renderer both carries the
        // "Missile" material and is listed as its renderer.
        Set(missile, "skins", new[] { Material("Missile"), Material("MissileSpecial") });
        Set(missile, "renderers", new[] { body });
        return root;
    }

    // A pickup: a trigger on layer Bonus and a body with one visual per bonus type.
    static GameObject BonusItemPrefab()
    {
        GameObject root = EngineLoop.CreatePrefab("BonusItem");
        // On the Bonus layer the pickup is ignored by detectors and bullets, so its trigger meets
        // car bodies and the default layer.
        root.layer = LayerMask.NameToLayer("Bonus");
        GameObject body = Go("Body", root.transform);
        BonusItem item = root.AddComponent<BonusItem>();
        // Four visuals under one Body, all active at build time; the item receives each one by
        // field.
        Set(item, "body", body);
        Set(item, "visualSpeed", Go("VisualSpeed", body.transform));
        Set(item, "visualFirstAid", Go("VisualFirstAid", body.transform));
        Set(item, "visualMissile", Go("VisualMissile", body.transform));
        Set(item, "visualSpesialMissile", Go("VisualSpesialMissile", body.transform));
        SphereCollider trigger = root.AddComponent<SphereCollider>();
        trigger.isTrigger = true;
        // A trigger radius of 1 equals the car body's sphere radius, so the two touch when their
        // centres are 2 apart.
        trigger.radius = 1f;
        return root;
    }

    static GameObject Effect(string name)
    {
        GameObject root = EngineLoop.CreatePrefab(name);
        // A hit effect is only a root with a ParticleSystem, pooled by the names given in Game.
        root.AddComponent<ParticleSystem>();
        return root;
    }

    // The pause popup; its buttons are wired to the clone's own PanelPopup.
    static GameObject PopupPause()
    {
        GameObject root = EngineLoop.CreatePrefab("PopupPause");
        Text("txtPauseTitle", root.transform, "PAUSE");
        Button resume = Button("btnResume", root.transform);
        Button restart = Button("btnRestart", root.transform);
        Button menu = Button("btnMenu", root.transform);
        Button shop = Button("btnShop", root.transform);
        Text("txtControl", root.transform, "CONTROL");
        Button arrows = Button("btnArrows", root.transform);
        Button accelerometer = Button("btnAccelerometer", root.transform);
        Button wheel = Button("btnWheel", root.transform);
        // Its clip "Open" ends by pausing the game (an animation event).
        Animator animator = root.AddComponent<Animator>();
        animator.Play("Open");
        animator.AddEvent("Open", 0.5f, "TimeScale_0");
        PanelPopup popup = root.AddComponent<PanelPopup>();
        // Wire stores target and method in ClickWire fields, so the listener is added in each
        // clone's Awake against that clone's PanelPopup.
        Wire(resume, popup, "Close");
        Wire(restart, popup, "Restart");
        Wire(menu, popup, "MainMenu");
        Wire(shop, popup, "Shop");
        // The int argument picks the control mode per button: 0 arrows, 1 accelerometer, 2 wheel.
        // ClickWire passes it because hasArg is set.
        Wire(arrows, popup, "ChangeControl", 0);
        Wire(accelerometer, popup, "ChangeControl", 1);
        Wire(wheel, popup, "ChangeControl", 2);
        return root;
    }

    static GameObject PopupEndRace()
    {
        GameObject root = EngineLoop.CreatePrefab("PopupEndRace");
        Text("txtEndRaceTitle", root.transform, "ROUND OVER");
        // The component type shares this method's name. The result fields are filled by reflection
        // with texts made on the same root.
        PopupEndRace end = root.AddComponent<PopupEndRace>();
        Set(end, "txtDestroyed", Text("txtDestroyed", root.transform));
        Set(end, "txtAssistance", Text("txtAssistance", root.transform));
        Set(end, "txtTotal", Text("txtTotal", root.transform));
        Set(end, "txtPlace", Text("txtPlace", root.transform));
        Set(end, "txtMoney", Text("txtMoney", root.transform));
        Button restart = Button("btnEndRestart", root.transform);
        Button menu = Button("btnEndMenu", root.transform);
        Button shop = Button("btnEndShop", root.transform);
        // This popup's Animator gets no clip or event, unlike the pause popup's "Open" clip that
        // pauses the game.
        root.AddComponent<Animator>();
        PanelPopup popup = root.AddComponent<PanelPopup>();
        Wire(restart, popup, "Restart");
        Wire(menu, popup, "MainMenu");
        Wire(shop, popup, "Shop");
        return root;
    }
}
