/*
 * Spawns pooled bonus pickups onto free bonus points on a repeating timer until the round
 * finishes. freePoints holds indices into GameController.bonusPoints that have no bonus on them.
 * GenerateOne takes an index out of that list, and RemoveBonusFromArena puts it back when a bonus
 * is collected. RemoveBonusFromArena also restarts the timer.
 */
using UnityEngine;
using MarchingBytes;
using System;
using System.Collections.Generic;
using System.Linq;
using UniRx;
public class BonusController : MonoBehaviour
{

    [Header("Probabilitys")]
    [Range(0,1)]
    [SerializeField]
    private float probabilitySpeed = 0.2f;
    [Range(0, 1)]
    [SerializeField]
    private float probabilityFirstAid = 0.5f;
    [Range(0, 1)]
    [SerializeField]
    private float probabilityMissile = 0.25f;
    [Range(0, 1)]
    [SerializeField]
    private float probabilitySpesialMissile = 0.05f;

    [SerializeField]
    private string poolName = "BonusItem";
    [SerializeField]
    private float delayGenerate = 15.0f;

    private SaverGameData saverGameData;
    private GameController gameController;

    private List<Transform> bonusPoints;
    private List<int> freePoints;
    private IDisposable disposable;

    void Start()
    {
        gameController = Singleton<GameController>.Instance;
        bonusPoints = gameController.bonusPoints;
        freePoints = new List<int>();
        for (int i = 0; i < bonusPoints.Count; i++)
            freePoints.Add(i);

        // Outside debug mode the spawn chances come from saved data as percentages, so a stored 20
        // becomes 0.2.
        if (!gameController.isDebug)
        {
            saverGameData = PersistentSingleton<SaverGameData>.Instance;
            probabilitySpeed = saverGameData.probabilityBoosterAcceleration * 0.01f;
            probabilityFirstAid = saverGameData.probabilityBoosterFirstAid * 0.01f;
            probabilityMissile = saverGameData.probabilityBoosterMissile * 0.01f;
            probabilitySpesialMissile = saverGameData.probabilityBoosterMissileOneShot * 0.01f;
        }

        // The first tick fires at once and then repeats every delayGenerate seconds. Ticks are
        // skipped while every point is occupied.
        disposable = Observable.Timer(TimeSpan.Zero, TimeSpan.FromSeconds(delayGenerate))
            .TakeWhile(_ => !gameController.roundFinished.Value)
            .Where(_ => freePoints.Count > 0)
            .Subscribe(_ => GenerateBonuses())
            .AddTo(this);
    }
    /// <summary>
    /// Each type is rolled independently in this order, so one tick can spawn up to four bonuses.
    /// Later types are skipped once the free points run out.
    /// </summary>
    void GenerateBonuses()
    {
        if (probabilityFirstAid >= UnityEngine.Random.value && freePoints.Count != 0)
            GenerateOne(BonusItem.TypeBonus.FirstAid);
        if (probabilityMissile >= UnityEngine.Random.value && freePoints.Count != 0)
            GenerateOne(BonusItem.TypeBonus.Missile);
        if (probabilitySpeed >= UnityEngine.Random.value && freePoints.Count != 0)
            GenerateOne(BonusItem.TypeBonus.Speed);
        if (probabilitySpesialMissile >= UnityEngine.Random.value && freePoints.Count != 0)
            GenerateOne(BonusItem.TypeBonus.SpesialMissile);

    }
    void GenerateOne(BonusItem.TypeBonus typeGeneratedBonus)
    {
        // Sorting by random keys and taking the first entry picks a random free point.
        if (freePoints.Count > 1)
            freePoints = freePoints.OrderBy(_ => UnityEngine.Random.value).ToList();
        int index = freePoints[0];
        // The point stays out of freePoints until RemoveBonusFromArena adds it back.
        freePoints.Remove(index);
        BonusItem item = EasyObjectPool.instance.GetObjectFromPool(poolName, bonusPoints[index].transform.position,
            bonusPoints[index].transform.rotation).GetComponent<BonusItem>();
        item.transform.parent = gameController.transform;
        // SetParams stores the point index so the item can report it when picked up.
        item.SetParams(index, typeGeneratedBonus);
    }
    //remove and regenerate on another point
    public void RemoveBonusFromArena(int idPointRemove)
    {
        // The timer restarts with a delayed first tick, so the next spawn comes delayGenerate
        // seconds after this pickup rather than on the old schedule.
        freePoints.Add(idPointRemove);

        disposable.Dispose();
        disposable = Observable.Timer(TimeSpan.FromSeconds(delayGenerate), TimeSpan.FromSeconds(delayGenerate))
            .TakeWhile(_ => !gameController.roundFinished.Value)
            .Where(_ => freePoints.Count > 0)
            .Subscribe(_ => GenerateBonuses())
            .AddTo(this);
    }

    /// <summary>
    /// Stops the spawn timer whenever this object is disabled.
    /// </summary>
    private void OnDisable()

    {
        disposable.Dispose();
        disposable = null;

    }

}
