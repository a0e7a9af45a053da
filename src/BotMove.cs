/*
 * Drives a bot car through a RAIN AI rig by moving a navigation target between arena bonus points
 * and toward enemy targets. Start waits for the car's type: a bot runs InitBotMove, while any
 * other car destroys this object. InitBotMove creates the rig and the target. It then checks the
 * current mode on every tenth fixed update and reacts to changes of car.target. Setting
 * TypeBotMove applies that mode's speed and arrival distance and restores the saved mass; some
 * modes also pick a new point at once.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using RAIN.Core;
using RAIN.Navigation.Targets;
using UniRx;
using UnityEngine;
using Random = UnityEngine.Random;

public class BotMove : MonoBehaviour
{
    /// <summary>
    /// Arrival distance while attacking, and also the radius within which the bot raises its mass.
    /// </summary>
    private float minDistanceToAtack = 4.0f;
    private float defaultSpeed = 5.0f;
    [SerializeField]
    private List<AIRig> aiRigs;

    [HideInInspector]
    public AIRig aiRig;

    private float rememberMass;

    private GameController gameController;
    private GameCar car;
    private NavigationTargetRig navigationTarget;

    private Transform navigationPoint;
    /// <summary>
    /// Points still to visit in Move_3BonusPoint before the bot switches mode.
    /// </summary>
    private int countMove3BonusPoint;

    /// <summary>
    /// Bonus points not yet visited in this cycle; GetNearestPoint refills the list from
    /// GameController.bonusPoints when it is empty.
    /// </summary>
    private List<Transform> navigationPoints = new List<Transform>();
    /// <summary>
    /// Pairs an index into navigationPoints with its distance so the list can be sorted nearest
    /// first.
    /// </summary>
    private class MinDistance
    {
        public int indexMinDistance;
        public float minDistance;
        public MinDistance(int indexMinDistance, float minDistance)
        {
            this.indexMinDistance = indexMinDistance;
            this.minDistance = minDistance;
        }
    }

    TypeMove _typeBotMove;
    public enum TypeMove
    {
        MoveByBonusPoint,
        Atack,
        Flee,
        Move_3BonusPoint
    }
    public TypeMove TypeBotMove
    {
        get { return _typeBotMove; }
        // Atack keeps the current speed and only widens the arrival distance to
        // minDistanceToAtack. The other modes restore defaultSpeed and a 0.1 arrival distance.
        set
        {
            switch (value)
            {
                case TypeMove.MoveByBonusPoint:
                    aiRig.AI.Motor.DefaultSpeed = defaultSpeed;
                    aiRig.AI.Motor.DefaultCloseEnoughDistance = 0.1f;
                    break;
                case TypeMove.Atack:
                    aiRig.AI.Motor.DefaultCloseEnoughDistance = minDistanceToAtack;
                    NavigationTargetMoveTo(car.target.transform);
                    break;
                case TypeMove.Flee:
                    aiRig.AI.Motor.DefaultSpeed = defaultSpeed;
                    aiRig.AI.Motor.DefaultCloseEnoughDistance = 0.1f;
                    car.targets.Clear();
                    navigationPoints.Clear();
                    navigationPoint = GetNearestPoint(3);
                    NavigationTargetMoveTo(navigationPoint);
                    break;
                case TypeMove.Move_3BonusPoint:
                    countMove3BonusPoint = 3;
                    aiRig.AI.Motor.DefaultSpeed = defaultSpeed;
                    aiRig.AI.Motor.DefaultCloseEnoughDistance = 0.1f;
                    navigationPoints.Clear();
                    navigationPoint = GetNearestPoint(3);
                    NavigationTargetMoveTo(navigationPoint);
                    break;
            }
            // Every mode change resets the mass, undoing the 1000 set while close in Atack.
            car.rgdBody.mass = rememberMass;
            _typeBotMove = value;
        }
    }

    void Start()
    {
        gameController = Singleton<GameController>.Instance;
        car = GetComponentInParent<GameCar>();
        // Take(1) reacts only to the first observed typeCar, so this component decides once
        // whether it runs.
        car.ObserveEveryValueChanged(x => x.typeCar)
            .Take(1)
            .Subscribe(_ =>
            {
                if (car.typeCar == GameCar.TypeCar.Bot)
                    InitBotMove();
                else
                    Destroy(gameObject);
            })
            .AddTo(this);
       
    }

    /// <summary>
    /// Forgets visited points and goes back to roaming toward one of the three nearest points.
    /// </summary>
    public void ClearNavigation()
    {
        navigationPoints.Clear();
        TypeBotMove = TypeMove.MoveByBonusPoint;
        navigationPoint = GetNearestPoint(3);
        NavigationTargetMoveTo(navigationPoint);
    }

    void InitBotMove()
    {
        //add robot rig
        var bot = (from x in gameController.bots.Enumerated() where x.item == car select x).FirstOrDefault();

        // The bot's index in gameController.bots picks the rig from aiRigs, so aiRigs needs at
        // least as many entries as there are bots.
        aiRig = Instantiate(aiRigs[bot.index], gameObject.transform).GetComponent<AIRig>();
        aiRig.transform.localPosition = Vector3.zero;
        aiRig.transform.localRotation = Quaternion.identity;

        aiRig.gameObject.name = aiRig.gameObject.name.Replace("(Clone)", string.Empty);
        aiRig.AI.Body = car.body == null ? car.gameObject : car.body;
        rememberMass = car.rgdBody.mass;
        aiRig.AI.Motor.Allow3DMovement = true;
        // The target object is named by bot index; NavigationTargetMoveTo then places it on each
        // chosen point.
        var navTarget = new GameObject("target_bot_" + bot.index);
        navigationTarget = navTarget.AddComponent<NavigationTargetRig>();

        TypeBotMove = TypeMove.MoveByBonusPoint;
        navigationPoint = GetNearestPoint(3);
        NavigationTargetMoveTo(navigationPoint);

        // Buffer(1, 10) passes one of every ten fixed updates. radius is the distance from the
        // navigation target to the car's detector.
        Observable.EveryFixedUpdate()
            .Buffer(1, 10)
            .Where(_ => gameObject.activeInHierarchy)
            .Subscribe(_ =>
            {
                float radius = Vector3.Distance(navigationTarget.gameObject.transform.position,
                    car.detector.transform.position);
                switch (TypeBotMove)
                {
                    case TypeMove.MoveByBonusPoint:
                        // While roaming, the bot switches to Atack when the car has a target.
                        // Otherwise it picks another near point once within 1 unit or when onSight
                        // is set.
                        if (car.target)
                            TypeBotMove = TypeMove.Atack;
                        else if (radius < 1.0f || car.onSight)
                        {
                            navigationPoints.Remove(navigationPoint);
                            navigationPoint = GetNearestPoint(3);
                            NavigationTargetMoveTo(navigationPoint);
                        }                            
                        break;
                    case TypeMove.Atack:
                        // Inside attack range the mass is raised to 1000. If onSight is off, the
                        // bot heads for a random point from all remaining ones and returns to
                        // roaming, which restores the mass.
                        if (radius < minDistanceToAtack)
                        {
                            car.rgdBody.mass = 1000;
                            if (!car.onSight)
                            {
                                navigationPoint = GetNearestPoint(navigationPoints.Count);
                                NavigationTargetMoveTo(navigationPoint);
                                TypeBotMove = TypeMove.MoveByBonusPoint;
                            }
                        }
                        else
                        {
                            car.rgdBody.mass = rememberMass;
                        }
                        break;
                    case TypeMove.Flee:
                        if (radius < 1.0f || car.onSight)
                        {
                            navigationPoints.Remove(navigationPoint);
                            navigationPoint = GetNearestPoint(3);
                            NavigationTargetMoveTo(navigationPoint);
                        }
                        break;

                    case TypeMove.Move_3BonusPoint:
                        // Visits three points in a row, lowering the counter on each arrival. At
                        // zero it attacks if the car has a target, or else roams.
                        if (radius < 1.0f)
                        {
                            countMove3BonusPoint--;
                            if (countMove3BonusPoint > 0)
                            {
                                navigationPoints.Remove(navigationPoint);
                                navigationPoint = GetNearestPoint(3);
                                NavigationTargetMoveTo(navigationPoint);
                            }
                            else if (car.target)
                                TypeBotMove = TypeMove.Atack;
                            else
                                TypeBotMove = TypeMove.MoveByBonusPoint;
                        }
                        break;
                }                
            }).AddTo(this);

        // Reacts to every change of target except in Move_3BonusPoint. While fleeing, it only
        // turns to attack a target with less hp than this car. A target within attack range while
        // already attacking sends the bot back to roaming; any other target starts an attack, and
        // losing the target returns to roaming.
        car.ObserveEveryValueChanged(x => x.target)
            .Where(_ => gameObject.activeInHierarchy)
            .Subscribe(x =>
            {
                if (TypeBotMove == TypeMove.Move_3BonusPoint)
                    return;

                if (TypeBotMove == TypeMove.Flee)
                    if (x && x.curHp.Value < car.curHp.Value)
                        TypeBotMove = TypeMove.Atack;
                    else
                        return;

                if (x != null)
                {
                    float radius = Vector3.Distance(navigationTarget.gameObject.transform.position,
                        car.detector.transform.position);
                    if (TypeBotMove == TypeMove.Atack && radius < minDistanceToAtack)
                    {
                        TypeBotMove = TypeMove.MoveByBonusPoint;
                    }                                           
                    else
                    {
                        TypeBotMove = TypeMove.Atack;
                    }
                }                    
                else
                {
                    TypeBotMove = TypeMove.MoveByBonusPoint;
                }
            }).AddTo(this);
        aiRig.enabled = false;
    }
    

    /// <summary>
    /// Measures the distance from the car's detector to each remaining point, sorts the list and
    /// returns a random one of the count nearest, or of all points if fewer remain. For example,
    /// distances 2, 5, 9 and 12 with count 3 give one of the first three points.
    /// </summary>
    Transform GetNearestPoint(int count = 3)
    {
        if(navigationPoints.Count == 0)
            navigationPoints = gameController.bonusPoints.ToList();

        List<MinDistance> minDistanceToPoint = new List<MinDistance>();

        foreach (var wayPoint in navigationPoints.Enumerated())
        {
            float distance = Vector3.Distance(car.detector.transform.position,
                wayPoint.item.position);
            minDistanceToPoint.Add(new MinDistance(wayPoint.index, distance));
        }

        minDistanceToPoint = minDistanceToPoint.OrderBy(x => x.minDistance).ToList();
        int r = navigationPoints.Count <= count ? Random.Range(0, navigationPoints.Count) : Random.Range(0, count);
        return navigationPoints[minDistanceToPoint[r].indexMinDistance];        
    }

    /// <summary>
    /// Stores the speed for later mode changes and applies it to the rig at once if the rig exists.
    /// </summary>
    public void SetSpeed(float speed)
    {
        defaultSpeed = speed;
        if (aiRig)
        {
            aiRig.AI.Motor.DefaultSpeed = defaultSpeed;
        }
    }

    /// <summary>
    /// Moving and parenting the target keeps it on the point, or makes it follow a car when the
    /// point is that car's transform.
    /// </summary>
    public void NavigationTargetMoveTo(Transform newPoint)
    {
        navigationTarget.gameObject.transform.position = newPoint.position;
        navigationTarget.gameObject.transform.parent = newPoint;
    }
}
