/*
 * A pickup placed on a bonus point. It shows the model for its bonus type, bobs and spins, and on
 * contact with a car hands its type to that car. It then frees its point through BonusController
 * and returns itself to the pool.
 */
using UnityEngine;
using DG.Tweening;
using MarchingBytes;

public class BonusItem : MonoBehaviour
{
    [Header("Visual")]
    [SerializeField]
    private GameObject body;
    [SerializeField]
    private GameObject visualSpeed;
    [SerializeField]
    private GameObject visualFirstAid;
    [SerializeField]
    private GameObject visualMissile;
    [SerializeField]
    private GameObject visualSpesialMissile;

    private BonusItem.TypeBonus typeBonus;
   

    private int idPoint;
    private BonusController bonusController;
    public enum TypeBonus
    {
        Speed,
        FirstAid,
        Missile,
        SpesialMissile
    }

    /// <summary>
    /// The setter shows only the visual matching the type and stores the type in typeBonus for use
    /// on pickup.
    /// </summary>
    private TypeBonus BonusItemType
    {
        set
        {
            switch (value)
            {
                case TypeBonus.Speed:
                    visualSpeed.SetActive(true);
                    visualFirstAid.SetActive(false);
                    visualMissile.SetActive(false);
                    visualSpesialMissile.SetActive(false);
                    break;
                case TypeBonus.FirstAid:
                    visualSpeed.SetActive(false);
                    visualFirstAid.SetActive(true);
                    visualMissile.SetActive(false);
                    visualSpesialMissile.SetActive(false);
                    break;
                case TypeBonus.Missile:
                    visualSpeed.SetActive(false);
                    visualFirstAid.SetActive(false);
                    visualMissile.SetActive(true);
                    visualSpesialMissile.SetActive(false);
                    break;
                case TypeBonus.SpesialMissile:
                    visualSpeed.SetActive(false);
                    visualFirstAid.SetActive(false);
                    visualMissile.SetActive(false);
                    visualSpesialMissile.SetActive(true);
                    break;
            }
            typeBonus = value;
        }
    }

    private void Awake()
    {
        // Defaults to FirstAid until SetParams sets the real type.
        BonusItemType = TypeBonus.FirstAid;
        bonusController = FindObjectOfType<BonusController>();

    }
    public void SetParams(int idPoint, TypeBonus type)
    {
        this.idPoint = idPoint;
        BonusItemType = type;
        // Resets the body height each time the item is reused from the pool. It then starts
        // endless yoyo tweens that rise 0.5 and turn 180 degrees over one second, relative to the
        // start.
        body.transform.localPosition = Vector3.up * 0.25f;
        body.transform.DOLocalMove(Vector3.up * 0.5f, 1.0f).SetRelative().SetLoops(-1, LoopType.Yoyo);
        body.transform.DOLocalRotate(Vector3.up * 180, 1.0f).SetRelative().SetLoops(-1, LoopType.Yoyo);
    }

    private void OnTriggerEnter(Collider other)
    {

        // Looks for a GameCar on the collider or its parents; any other collider is ignored.
        GameCar car = other.gameObject.GetComponentInParent<GameCar>();
        if (!car)
            return;

        car.BonusItemCollect(typeBonus);
        bonusController.RemoveBonusFromArena(idPoint);
        // Tweens on the body are killed before pooling so the next SetParams starts fresh ones
        // instead of stacking them.
        body.transform.DOKill();
        EasyObjectPool.instance.ReturnObjectToPool(gameObject);

    }
}
