/*
 * A shop entry for a car: Apply fills the title, price and preview from CarData, and the State
 * setter chooses which controls are shown and which background sprite is used. The four-argument
 * Apply also plays a delayed pop-in scale animation right away and again each time the object is
 * re-enabled.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using UniRx;
using UniRx.Triggers;

public class ShopItem : MonoBehaviour
{
    public Text titleTxt;
    public Text descriptionTxt;
    public Text costTxt;
    public Text selectTxt;
    public Image previewImg;
    public GameObject coinObject;

    public Button btn;

    public enum ItemState { notBought, bought, selected }

    [HideInInspector]
    public int id;

    [Header("Sprites")]
    [SerializeField]
    private Sprite onSprite;
    [SerializeField]
    private Sprite offSprite;

    private ItemState _state;
    public ItemState State
    {
        get
        {
            return _state;
        }
        set
        {
            _state = value;
            // Gets the Image on this same object on every set, so the entry must have an Image
            // component.
            Image img = GetComponent<Image>();

            switch (value)
            {
                case ItemState.notBought:
                {
                    // Only an item that has not been bought shows its coin icon and cost; the
                    // bought and selected states hide both.
                    coinObject.SetActive(true);
                    costTxt.gameObject.SetActive(true);

                    selectTxt.gameObject.SetActive(false);

                    img.sprite = offSprite;
                }
                break;

                case ItemState.bought:
                {
                    coinObject.SetActive(false);
                    costTxt.gameObject.SetActive(false);

                    selectTxt.gameObject.SetActive(true);
                    img.sprite = offSprite;

                    selectTxt.text = "Select";
                }
                break;

                case ItemState.selected:
                {
                    coinObject.SetActive(false);
                    costTxt.gameObject.SetActive(false);

                    selectTxt.gameObject.SetActive(true);
                    img.sprite = onSprite;

                    selectTxt.text = "Selected";
                }
                break;
            } 
        }
    }

    public void Apply(int id, CarData item, Sprite sprite)
    {
        this.id = id;
        titleTxt.text = item.name;
        descriptionTxt.text = string.Empty;
        // A price of 0 shows Free instead of a number.
        costTxt.text = (item.price != 0) ? item.price.ToString() : "Free";
        // Unity's object-to-bool conversion hides the preview when sprite is null.
        previewImg.gameObject.SetActive(sprite);
        previewImg.sprite = sprite;
    }

    public void Apply(int id, CarData item, Sprite sprite, float popupdelay)
    {
        Apply(id, item, sprite);

        // StartWith makes the animation run once right away, not only on a later OnEnable;
        // AddTo(this) ends the subscription when this object is destroyed.
        this.OnEnableAsObservable().StartWith(Unit.Default).Subscribe(_ => {
            // Kills any tween still running on the transform, so a quick re-enable restarts from
            // half scale instead of overlapping.
            transform.DOKill();
            transform.localScale = Vector3.one * 0.5f;

            DOTween.Sequence().SetTarget(transform)
                .AppendInterval(popupdelay)
                .Append(transform.DOScale(1f, 0.6f).SetEase(Ease.OutBack));
        }).AddTo(this);
    }
}
