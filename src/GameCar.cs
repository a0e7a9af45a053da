/*
 * Runs one combat car, player or bot, for the length of a round. Health is a reactive value:
 * writes above maxHp are clamped back, and reaching zero or below fires Die once, which clears
 * targets and deactivates the object. A fixed delay later, GameController is asked to resurrect
 * the car, unless the round has finished. Init applies skin, type-specific physics, health and
 * weapon settings, while Start wires the detector trigger streams into targets. Each change in the
 * number of targets re-picks the lowest-health car, which is pushed to both weapon controllers.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UniRx;
using UniRx.Triggers;
using UnityEngine;

public class GameCar : MonoBehaviour
{
    /// <summary>
    /// Selects the physics setup, the controller that drives the car (RCC or BotMove) and every
    /// bot-only branch below.
    /// </summary>
    public enum TypeCar { Player, Bot }
    public TypeCar typeCar = TypeCar.Bot;
    public GameObject body;

    public GameObject wheelsCollidersBot;
    public GameObject wheelsCollidersPlayer;

    [HideInInspector]
    public Rigidbody rgdBody;

    [HideInInspector]
    public RCC_CarControllerV3 rccCarController;

    [Space(10)]
    [HideInInspector]
    public float maxHp = 100f;
    /// <summary>
    /// Reset to maxHp in both Init and Start; the Awake subscription rewrites any value above
    /// maxHp, so first aid and bonuses cannot overheal.
    /// </summary>
    public FloatReactiveProperty curHp = new FloatReactiveProperty(100f);
    public ReadOnlyReactiveProperty<bool> IsDead;

    [Header("Ammo")]
    public TurelController turelController;
    public MissileController missileController;

    [Header("Targets")]
    public SphereCollider detector;
    public GameCar target;
    /// <summary>
    /// Cars currently inside the detector sphere; every change in count recomputes target.
    /// </summary>
    public ReactiveCollection<GameCar> targets = new ReactiveCollection<GameCar>();

    ChangerSkinCar changerSkinCar;

    [Header("FX")]
    [SerializeField]
    List<ParticleSystem> fxSmokeDamage;
    [SerializeField]
    GameObject fxResurrection;

    [Header("ForBots")]
    [HideInInspector]
    public BotMove botMove;
    /// <summary>
    /// For bots, Init overwrites these with missileSpeed (seconds between missile checks) and
    /// missileRechargeSpeed (chance per check, compared with Random.value in 0..1).
    /// </summary>
    float botMissileFireDelay = 10f;
    float botMissileFireProbability = 0.25f;
    [HideInInspector]
    public bool onSight;

    [Header("Params Bonuses")]
    float playerSpeedDefault = 20f;
    float botSpeedDefault = 5f;
    float bonusSpeedUp;
    float bonusSpeedUpDelay = 15f;
    float bonusSpeedUpPercent = 0.5f;
    float resurrectionTime = 5f;
    float invulnerabilityTime = 3f;
    Coroutine removeSpeedUpCoroutine;
    [HideInInspector]
    public BoolReactiveProperty invulnerability = new BoolReactiveProperty(false);

    [HideInInspector]
    public CarStatistic carStatistic;
	void Awake()
    {
        changerSkinCar = GetComponent<ChangerSkinCar>();
        carStatistic = GetComponent<CarStatistic>();
        rgdBody = GetComponent<Rigidbody>();
        rccCarController = GetComponent<RCC_CarControllerV3>();

        // With maxHp 100, setting curHp to 130 emits 130, which this rewrites to 100; the nested
        // emission of 100 fails the filter, so the loop stops.
        curHp.Where(x => x > maxHp).Subscribe(_ => curHp.Value = maxHp).AddTo(this);
        // DistinctUntilChanged makes hp going 20, -5, -15 emit true only once, so Die runs once
        // per death and not once per hit.
        IsDead = curHp.Select(x => x <= 0).DistinctUntilChanged().ToReadOnlyReactiveProperty();
        IsDead.Where(x => x).Subscribe(_ => Die()).AddTo(this);

        turelController.owner = this;
        missileController.owner = this;
    }

    /// <summary>
    /// Player cars keep full physics and the RCC controller; bots get a light, high-drag body
    /// locked in height and in X/Z tilt, and lose the RCC controller and CamConfig. The destroyed
    /// wheel set's field is nulled so later code sees no reference.
    /// </summary>
    private void SwitchTypeCar()
    {
        switch (typeCar)
        {
            case TypeCar.Player:

                rgdBody.mass = 1350;
                rgdBody.drag = 0.05f;
                rgdBody.angularDrag = 0.5f;
                rgdBody.constraints = RigidbodyConstraints.None;

                Destroy(wheelsCollidersBot);
                wheelsCollidersBot = null;

                break;
            case TypeCar.Bot:

                rgdBody.mass = 10;
                rgdBody.drag = 20;
                rgdBody.angularDrag = 5f;
                rgdBody.constraints = RigidbodyConstraints.FreezePositionY | RigidbodyConstraints.FreezeRotationX | RigidbodyConstraints.FreezeRotationZ;

                Destroy(wheelsCollidersPlayer);
                wheelsCollidersPlayer = null;

                Destroy(rccCarController);
                rccCarController = null;

                Destroy(GetComponent<CamConfig>());

                break;
        }
    }

    public void Init(int idSkin, float hp, int radiusAgrRange, int turelCartridge, float turelSpeed, float turelRechargeSpeed, float turelDamage, float speedBullet, int totalBullets, bool isInfiniteBullets,
        int missileCartridge, float missileSpeed, float missileRechargeSpeed, float missilelDamage, float speedMissile, int totalMissiles, bool isInfiniteMissiles)
    {
        changerSkinCar.SetSkin(idSkin);
        // typeCar must already be set when this runs, because it decides which components are
        // destroyed.
        SwitchTypeCar();

        maxHp = hp;
        curHp.Value = maxHp;

        // One value sets both the detection sphere and the turret range, so a car can be shot as
        // soon as it is detected.
        detector.radius = radiusAgrRange;

        turelController.range = radiusAgrRange;
        turelController.magzineSize = turelCartridge;
        turelController.fireDelay = turelSpeed;
        turelController.reloadTime = turelRechargeSpeed;
        turelController.ammoDamage = turelDamage;
        turelController.bulletSpeed = speedBullet;
        turelController.totalAmmo = totalBullets;
        turelController.infiniteTotalAmmo = isInfiniteBullets;
        turelController.SetStartAmmo();

        missileController.magzineSize = missileCartridge;

        switch (typeCar)
        {
            case TypeCar.Player:

                missileController.fireDelay = missileSpeed;
                missileController.reloadTime = missileRechargeSpeed;

                break;
            // Bot controllers always fire and reload on a 1 second cycle. With missileSpeed 8 and
            // missileRechargeSpeed 0.4, BotCheckFireMissile runs every 8 seconds and arms a shot
            // with chance 0.4.
            case TypeCar.Bot:

                missileController.fireDelay = 1;
                missileController.reloadTime = 1;
                botMissileFireDelay = missileSpeed;
                botMissileFireProbability = missileRechargeSpeed;

                break;
        }

        missileController.ammoDamage = missilelDamage;
        missileController.bulletSpeed = speedMissile;
        missileController.totalAmmo = totalMissiles;
        missileController.infiniteTotalAmmo = isInfiniteMissiles;
        missileController.SetStartAmmo();
    }

	void Start()
    {
        // In debug mode the type-specific physics and component setup is done here.
        if (Singleton<GameController>.Instance.isDebug)
        {
            SwitchTypeCar();
        }

        curHp.Value = maxHp;

        // Bot-only branches dereference botMove; player paths reach it only behind typeCar checks.
        botMove = GetComponentInChildren<BotMove>();

        curHp.Subscribe(x => {

            // With maxHp 100, hp 49 turns the smoke on and hp 50 turns it off.
            if (x < maxHp * 0.5f)
            {
                fxSmokeDamage.ForEach(fx => {

                    if (!fx.gameObject.activeSelf)
                        fx.gameObject.SetActive(true);
                });
            }
            else
            {
                fxSmokeDamage.ForEach(fx => {

                    if (fx.gameObject.activeSelf)
                        fx.gameObject.SetActive(false);
                });
            }

        }).AddTo(this);

        invulnerability.Subscribe(x => {

            fxResurrection.gameObject.SetActive(x);

        }).AddTo(this);

        // GetComponentInParent maps the touched collider to its owning car; dead self, self and
        // duplicates are filtered out.
        detector.OnTriggerEnterAsObservable()
            .Where(_ => !IsDead.Value)
            .Select(c => c.gameObject.GetComponentInParent<GameCar>())
            .Where(gc => !IsDead.Value && gc && gc != this && !targets.Contains(gc))
            .Subscribe(gc => {

            targets.Add(gc);

        }).AddTo(this);

        // Lets a non-fleeing bot pick up cars already inside the sphere, which Enter will not
        // report again, for example after targets was cleared.
        detector.OnTriggerStayAsObservable()
            .Where(_ => !IsDead.Value)
            .Select(c => c.gameObject.GetComponentInParent<GameCar>())
            .Where(gc => !IsDead.Value && gc && gc != this && !targets.Contains(gc) && typeCar == TypeCar.Bot && botMove.TypeBotMove != BotMove.TypeMove.Flee)
            .Subscribe(gc => {

                targets.Add(gc);

            }).AddTo(this);

        detector.OnTriggerExitAsObservable()
           .Where(_ => !IsDead.Value)
           .Select(c => c.gameObject.GetComponentInParent<GameCar>())
           .Where(gc => !IsDead.Value && gc && gc != this && targets.Contains(gc))
           .Subscribe(gc => {

               targets.Remove(gc);
           }).AddTo(this);

        // Picks the lowest current hp, with ties going to the first in collection order: hp 80,
        // 35, 35 selects the first 35. Hp changes alone do not re-pick; only add, remove or clear
        // do.
        targets.ObserveCountChanged().Subscribe(count => {

            if (count == 0)
            {
                target = null;
                return;
            }

            float minHp = float.MaxValue;

            foreach (var item in targets)
                minHp = item.curHp.Value < minHp ? item.curHp.Value : minHp;

            target = targets.Where(x => x.curHp.Value == minHp).FirstOrDefault();

        }).AddTo(this);

        // Polls target every frame, so assignments from anywhere, including Die and the count
        // handler, reach the weapons on the next frame.
        var targetObs = this.ObserveEveryValueChanged(x => x.target);

        targetObs.Subscribe(x => {

            turelController.target = x != null ? x : null;
            missileController.target = turelController.target;

            if (!x)
                return;

            // When the chosen target dies it is removed, which changes the count and re-picks.
            // Skip(1) ignores the value the stream emits on subscribe, so the watch ends only when
            // target actually changes.
            x.IsDead.Where(d => d).TakeUntil(targetObs.Skip(1)).Take(1).Subscribe(_ => targets.Remove(x));

        }).AddTo(this);

        // The first check comes at a random offset within one delay, so bots do not fire in step;
        // later checks are skipped while the object is inactive.
        if (typeCar == TypeCar.Bot)
            Observable.Timer(TimeSpan.FromSeconds(UnityEngine.Random.value * botMissileFireDelay), TimeSpan.FromSeconds(botMissileFireDelay))
                .Where(_ => this.gameObject.activeInHierarchy)
                .Subscribe(_ => {

                    BotCheckFireMissile();
                }).AddTo(this);

        // TakeWhile is checked at the moment of death, before the delay, and the first death after
        // the round finishes completes the stream, so no further resurrections are scheduled.
        IsDead.Where(x => x)
            .TakeWhile(_ => !Singleton<GameController>.Instance.roundFinished.Value)
            .Delay(TimeSpan.FromSeconds(resurrectionTime))
            .Subscribe(_ => {

                Singleton<GameController>.Instance.Resurrection(this);

            }).AddTo(this);

        // Each time invulnerability turns on, it turns itself off 3 seconds later, and the
        // resurrection effect follows it.
        invulnerability.Where(x => x).Delay(TimeSpan.FromSeconds(invulnerabilityTime)).Subscribe(_ => invulnerability.Value = false).AddTo(this);

        switch (typeCar)
        {
            case TypeCar.Player:

                rccCarController.maxspeed = playerSpeedDefault;
                bonusSpeedUp = playerSpeedDefault * bonusSpeedUpPercent;

                break;
            case TypeCar.Bot:

                botMove.SetSpeed(botSpeedDefault);
                bonusSpeedUp = botSpeedDefault * bonusSpeedUpPercent;

                break;
        }

        turelController.enabled = false;
        missileController.enabled = false;
    }

    /// <summary>
    /// A null or destroyed attacker causes no damage at all. The attacker is recorded before hp
    /// drops, so the point calculation on a lethal hit sees it.
    /// </summary>
    public void ApplyDamage(float damage, GameCar attacker)
    {
        if (!attacker)
            return;

        carStatistic.SetAttacker(Time.time, attacker);

        curHp.Value-= damage;

        if (curHp.Value <= 0)
            carStatistic.CalculatePointsForAttacker();

        // Example: a bot at 25/100 hit by an attacker at 60/100 gives a difference of 0.35 > 0.25
        // and 0.25 < 0.3, so it flees with chance 0.6 in debug mode, or probabilityFlee percent
        // otherwise.
        if (!attacker.IsDead.Value && typeCar == TypeCar.Bot && botMove.TypeBotMove != BotMove.TypeMove.Flee)
        {
            var attackerProc = attacker.curHp.Value / attacker.maxHp;
            var proc = curHp.Value / maxHp;

                if (attackerProc - proc > 0.25f && proc < 0.3f)
                {
                    if (UnityEngine.Random.value < (Singleton<GameController>.Instance.isDebug ? 0.6f : PersistentSingleton<SaverGameData>.Instance.probabilityFlee * 0.01f))
                        botMove.TypeBotMove = BotMove.TypeMove.Flee;
                }
        }
    }

    /// <summary>
    /// Overheal is clamped by the Awake subscription. A fleeing bot stops fleeing on any heal,
    /// attacking if it still has a target and heading for a bonus point otherwise.
    /// </summary>
    public void ApplyFirstAid(float valueHp)
    {
        curHp.Value += valueHp;

        if (typeCar == TypeCar.Bot && botMove.TypeBotMove == BotMove.TypeMove.Flee)
        {
            
            if (target)
                botMove.TypeBotMove = BotMove.TypeMove.Atack;
            else
                botMove.TypeBotMove = BotMove.TypeMove.MoveByBonusPoint;
        }
    }

    void BotCheckFireMissile()
    {
        // Example: with probability 0.25 a roll of 0.7 skips; a roll of 0.1 arms the missile
        // controller if the magazine has ammo, or otherwise sends the bot toward bonus points.
        if (botMissileFireProbability < UnityEngine.Random.value || target == null)
            return;

        if (missileController.ammo > 0)
            missileController.canFire = true;
        else
            botMove.TypeBotMove = BotMove.TypeMove.Move_3BonusPoint;
    }

    void Die()
    {
        // Runs from the IsDead subscription. Clearing targets sets target to null through the
        // count handler, and the speed resets below undo any active speed bonus.
        targets.Clear();

        switch (typeCar)
        {
            case TypeCar.Bot:

                botMove.ClearNavigation();
                botMove.SetSpeed(botSpeedDefault);
                break;

            case TypeCar.Player:

                missileController.aim.SetActive(false);
                rccCarController.maxspeed = playerSpeedDefault;

                var gc = Singleton<GameController>.Instance;
                gc.rccCamera.SetCameraUp();

                break;
        }

        target = null;
        // Deactivating the object stops its coroutines and triggers until the car is respawned, so
        // the speed bonus, whose reset coroutine stops with it, is taken back above.
        this.gameObject.SetActive(false);
    }

    public void BonusItemCollect(BonusItem.TypeBonus typeBonus)
    {
        switch (typeBonus)
        {
            case BonusItem.TypeBonus.Speed:
                AddSpeedUp();
                break;
            case BonusItem.TypeBonus.FirstAid:
                // With maxHp 100 this adds 30, and the clamp caps the result at 100.
                curHp.Value += maxHp * 0.3f;
                break;
            case BonusItem.TypeBonus.Missile:
                AddMissile();
                break;
            case BonusItem.TypeBonus.SpesialMissile:
                missileController.isSpecialFire = true;
                AddMissile();
                break;
        }
    }

    /// <summary>
    /// Speed is set absolutely, so bonuses do not stack; a second pickup stops the pending reset
    /// and the 15 seconds restart from it.
    /// </summary>
    void AddSpeedUp()
    {
        if (removeSpeedUpCoroutine != null)
            StopCoroutine(removeSpeedUpCoroutine);

        switch (typeCar)
        {
            case TypeCar.Player:
                rccCarController.maxspeed = playerSpeedDefault + bonusSpeedUp;
                break;
            case TypeCar.Bot:
                botMove.SetSpeed(botSpeedDefault + bonusSpeedUp);
                break;
        }

        removeSpeedUpCoroutine = StartCoroutine(RemoveSpeedUp());
    }

    IEnumerator RemoveSpeedUp()
    {
        yield return new WaitForSeconds(bonusSpeedUpDelay);

        switch (typeCar)
        {
            case TypeCar.Player:
                rccCarController.maxspeed = playerSpeedDefault;
                break;
            case TypeCar.Bot:
                botMove.SetSpeed(botSpeedDefault);
                break;
        }
    }

    /// <summary>
    /// A missile normally goes to the reserve. When both magazine and reserve are empty and
    /// barReload is at least 1, it goes straight into the magazine instead. For a player outside
    /// debug mode, every branch also increments the saved missile count.
    /// </summary>
    void AddMissile()
    {
        if (missileController.barReload < 1)
        {
            missileController.totalAmmo++;

            if (typeCar == TypeCar.Player && !Singleton<GameController>.Instance.isDebug)
                PersistentSingleton<SaverGameData>.Instance.gameData.missileCount.Value += 1;
        }
        else
        {
            if (missileController.ammo == 0 && missileController.totalAmmo == 0)
            {
                missileController.ammo++;
                if (typeCar == TypeCar.Player && !Singleton<GameController>.Instance.isDebug)
                    PersistentSingleton<SaverGameData>.Instance.gameData.missileCount.Value += 1;
            }
            else
            {
                missileController.totalAmmo++;
                if (typeCar == TypeCar.Player && !Singleton<GameController>.Instance.isDebug)
                    PersistentSingleton<SaverGameData>.Instance.gameData.missileCount.Value += 1;
            }
        }
    }
}
