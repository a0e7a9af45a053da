/*
 * Counts down the round, then ranks the cars and works out the player's place and reward.
 * RoundStart runs a one-second UniRx timer that writes mm:ss into the timer Text. If that timer
 * reaches zero while the round is still running, it calls RoundFinish. RoundFinish sorts cars,
 * fills playerOnEndRace and then calls GameController.EndRace.
 */
using UnityEngine;
using System;
using System.Linq;
using System.Collections.Generic;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using UniRx;


public class BattleStatistics : MonoBehaviour
{
    /// <summary>
    /// Snapshot of the player's result that RoundFinish fills; place is the zero-based position in
    /// the sorted ranking.
    /// </summary>
    public struct PlayerOnEndRace
    {
        public string name;
        public int destroyed;
        public int assistance;
        public int totally;
        public int place;
        public int battleReward;
    }

    [Header("Time params")]
    [Range(0, 360)]
    [SerializeField]
    private int minTimeRound = 120;
    [Range(0, 400)]
    [SerializeField]
    private int maxTimeRound = 360;
    [SerializeField]
    private GameObject timerObject;
    private GameController gameController;

    [HideInInspector]
    public List<CarStatistic> cars = new List<CarStatistic>();

    public PlayerOnEndRace playerOnEndRace;



    private void Awake()
    {
        gameController = Singleton<GameController>.Instance;
    }

    public void RoundStart()
    {
        timerObject.SetActive(true);
        // Outside debug mode each multiplierReward step adds 5 seconds before clamping, e.g. a
        // minimum of 120 with multiplier 10 gives 170 seconds.
        int maxtime = minTimeRound;
        if (!gameController.isDebug)
        {
            maxtime = minTimeRound + 5 * PersistentSingleton<SaverGameData>.Instance.gameData.multiplierReward;
            maxtime = Mathf.Clamp(maxtime, minTimeRound, maxTimeRound);
        }
        else
        {
            maxtime = minTimeRound;
        }
        Text txt = timerObject.GetComponentInChildren<Text>();
        // The timer emits maxtime+1 ticks, showing maxtime down to 00:00. TakeLast(1) passes only
        // the final tick once the sequence completes. The second TakeWhile skips RoundFinish if
        // the round has already finished by other means.
        Observable.Timer(TimeSpan.Zero, TimeSpan.FromSeconds(1))
                .Take(maxtime + 1)
                .TakeWhile(_ => !gameController.roundFinished.Value)
                .Select(x => TimeSpan.FromSeconds(maxtime - x))
                .Do(x =>
                {
                    // Minutes and seconds are padded to two digits, so 95 seconds shows as 01:35.
                    string m = (x.Minutes >= 10) ? x.Minutes.ToString() : "0" + x.Minutes.ToString();
                    string s = (x.Seconds >= 10) ? x.Seconds.ToString() : "0" + x.Seconds.ToString();
                    txt.text = m + ":" + s;
                })
                .TakeLast(1)
                .TakeWhile(_ => !gameController.roundFinished.Value)
                .Subscribe(_ => RoundFinish())
                .AddTo(this);
    }

    public void RoundFinish()
    {
        // Ranked by totally, then destroyed, then assistance, all descending.
        cars = cars.OrderByDescending(x => x.totally).ThenByDescending(x => x.destroyed)
            .ThenByDescending(x => x.assistance).ToList();
        // The player's index in the sorted list becomes its zero-based place.
        var player = (from x in cars.Enumerated()
            where x.item.typeCar == GameCar.TypeCar.Player
            select x).FirstOrDefault();
        this.playerOnEndRace.name = player.item.gameObject.name;
        this.playerOnEndRace.destroyed = player.item.destroyed;
        this.playerOnEndRace.assistance = player.item.assistance;
        this.playerOnEndRace.totally = player.item.totally;
        this.playerOnEndRace.place = player.index;
        // Base reward is points times calculateReward, or times 25 in debug mode.
        int baseReward = player.item.totally *
                               (!gameController.isDebug ? PersistentSingleton<SaverGameData>.Instance.calculateReward : 25);

        // The top three places get a bonus on top of the base: a base of 40 gives 120, 100 or 90,
        // and 40 for any lower place.
        switch (player.index)
        {
            case 0:
                this.playerOnEndRace.battleReward = baseReward + baseReward * 2;
                break;
            case 1:
                this.playerOnEndRace.battleReward = baseReward + Mathf.RoundToInt(baseReward * 1.5f);
                break;
            case 2:
                this.playerOnEndRace.battleReward = baseReward + Mathf.RoundToInt(baseReward * 1.25f);
                break;
            default:
                this.playerOnEndRace.battleReward = baseReward;
                break;
        }
        gameController.EndRace();
    }
}
