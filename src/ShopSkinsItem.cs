/*
 * Drives one entry of the skin shop list. Apply fills the title, the cost text and the preview
 * tint from a skin's data, and the State setter switches the coin, cost and select widgets and the
 * background sprite. The overload with a delay also plays a scale pop-in, both at once and again
 * on each re-enable. ShopCallback is an inspector-serializable event carrying an int.
 */
using DG.Tweening;
using DalveVan;
using UniRx;
using UniRx.Triggers;
using UnityEngine;
using UnityEngine.UI;

public class ShopSkinsItem : MonoBehaviour
{
    public Text titleTxt;
    public Text costTxt;
    public Text selectTxt;
    public Image previewImg;
    public GameObject coinObject;
    public Button btn;

    /// <summary>
    /// Set by Apply to the item's list index and passed back by the shop's click handler to choose
    /// the skin.
    /// </summary>
    [HideInInspector]
    public int id;

    [Header("Sprites")]
    [SerializeField] Sprite onSprite = default;
    [SerializeField] Sprite offSprite = default;

    public enum ItemState { notBought, bought, selected }

    ItemState _state;
    // Apply runs on every opening of the page; only the latest pop-in subscription is kept.
    SerialDisposable popupSubscription = new SerialDisposable();

    /// <summary>
    /// Each assignment rewrites all visuals, so re-setting the same state still refreshes them; an
    /// Image on this GameObject is required.
    /// </summary>
    public ItemState State
    {
        get
        {
            return _state;
        }
        set
        {
            _state = value;

            Image img = GetComponent<Image>();

            switch (value)
            {
                case ItemState.notBought:
                    coinObject.SetActive(true);
                    costTxt.gameObject.SetActive(true);
                    selectTxt.gameObject.SetActive(false);
                    img.sprite = offSprite;
                    break;

                case ItemState.bought:
                    coinObject.SetActive(false);
                    costTxt.gameObject.SetActive(false);
                    selectTxt.gameObject.SetActive(true);
                    img.sprite = offSprite;
                    selectTxt.text = "SELECT";
                    break;

                case ItemState.selected:
                    coinObject.SetActive(false);
                    costTxt.gameObject.SetActive(false);
                    selectTxt.gameObject.SetActive(true);
                    img.sprite = onSprite;
                    selectTxt.text = "SELECTED";
                    break;

            }

        }
    }

    public void Apply(int id, SkinData item)
    {
        this.id = id;

        titleTxt.text = item.name.ToUpper();
        // A price of 0 reads "Free"; 150 reads "150".
        costTxt.text = item.price != 0 ? item.price + "" : "Free";

        // Matching ignores case, so "Red" gives Color.red; other names leave the previous tint.
        switch (item.name.ToLower())
        {
            case "white":
                previewImg.color = Color.white;
                break;

            case "green":
                previewImg.color = Color.green;
                break;

            case "blue":
                previewImg.color = Color.blue;
                break;

            case "red":
                previewImg.color = Color.red;
                break;

        }

    }
    public void Apply(int id, SkinData item, float popupdelay)
    {
        Apply(id, item);

        // Animate the opening
        popupSubscription.Disposable = this.OnEnableAsObservable().StartWith(Unit.Default).Subscribe(_ =>
        {
            // Killing the running tween first keeps a replay from fighting an unfinished scale
            // animation.
            transform.DOKill();
            transform.localScale = Vector3.one * 0.5f;

            // With the shop's delay of 0.05 × index, item 3 waits 0.15 s, then grows from 0.5 to 1
            // over 0.6 s with an overshoot.
            DG.Tweening.DOTween.Sequence().SetTarget(transform)
                .AppendInterval(popupdelay)
                .Append(transform.DOScale(1, 0.6f).SetEase(DG.Tweening.Ease.OutBack));
        }).AddTo(this);
    }
}

[System.Serializable]
public class ShopCallback : UnityEngine.Events.UnityEvent<int> {

}
