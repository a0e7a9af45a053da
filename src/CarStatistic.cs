/*
 * Records which cars recently hit this car. When CalculatePointsForAttacker is called, it credits
 * them: the earliest hit gets a kill and the rest get assists.
 */
using UnityEngine;
using System.Linq;
using System.Collections.Generic;

public class CarStatistic : MonoBehaviour
{
    private class TimeAtacker
    {
        public float timeAtack;
        public GameCar attacker;

        public TimeAtacker(float timeAtack, GameCar attacker)
        {
            this.timeAtack = timeAtack;
            this.attacker = attacker;
        }
    }
    [HideInInspector]
    public GameCar.TypeCar typeCar;

    private List<TimeAtacker> listAttack;

    public int destroyed;
    public int assistance;
    public int totally;



    void Awake()
    {
        listAttack = new List<TimeAtacker>();
    }

    /// <summary>
    /// Keeps one entry per attacker with its latest hit time, and drops entries more than 5 seconds
    /// older than this hit.
    /// </summary>
    public void SetAttacker(float _timeAtack, GameCar _attacker)   // New atack in 5 seconds
    {
        var previousAttack = listAttack.Where(x => x.attacker == _attacker).FirstOrDefault();
        if (previousAttack != null)
            previousAttack.timeAtack = _timeAtack;
        else
            listAttack.Add(new TimeAtacker(_timeAtack, _attacker));

        listAttack = listAttack.Where(x => _timeAtack - x.timeAtack <= 5.0f).ToList();
    }

    public void CalculatePointsForAttacker()
    {
        // Sorting by time makes the earliest remaining attacker the destroyer, worth 2 points. For
        // example, hits by A at time 10 and B at time 12 give A 1 destroyed and 2 points, and B 1
        // assistance and 1 point. Clearing the list afterwards stops the same hits being credited
        // twice.
        listAttack = listAttack.OrderBy(x => x.timeAtack).ToList();
        for (int i = 0; i < listAttack.Count; i++)
        {
            if (i == 0)
            {
                listAttack[i].attacker.carStatistic.destroyed += 1;
                listAttack[i].attacker.carStatistic.totally += 2;
            }
            else
            {
                listAttack[i].attacker.carStatistic.assistance += 1;
                listAttack[i].attacker.carStatistic.totally += 1;
            }
        }
        listAttack.Clear();
    }
}
