/*
 * Fills one level button from a LocationData entry and switches its look between bought and not
 * bought through State. The overload with a delay also makes the button pop in from half size, at
 * once and again each time it is enabled.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using UniRx;
using UniRx.Triggers;
using DG.Tweening;

#pragma warning disable 0649

public class LevelItem : MonoBehaviour 
{
	[HideInInspector]
    public int id;

    public Text titleTxt;
    public Text costTxt;
    public Text selectTxt;
    public Image previewImg;
    public GameObject coinObject;
    public Button btn;

    [Header("Sprites Button")]
    [SerializeField] private Sprite onSprite;
    [SerializeField] private Sprite offSprite;

    public enum ItemState { notBought, bought };
    private ItemState _state;

	public ItemState State
	{
		get { return _state; }
		// Bought shows the select label with onSprite; not bought shows the coin and price with
		// offSprite. The button needs an Image component.
		set
		{ 
            _state = value;

            Image img = btn.GetComponent<Image>();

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
                    img.sprite = onSprite;
                    break;
            }
        }
	}

	public void Apply(int id, LocationData item, Sprite imgLvl)
	{
        this.id = id;
        titleTxt.text = item.name.ToUpper();
        costTxt.text = item.price.ToString();
        previewImg.sprite = imgLvl;
        State = item.isBought ? ItemState.bought : ItemState.notBought;
	}
    
    //анимация появления кнопки
	public void Apply(int id, LocationData item, Sprite imgLvl, float popupdelay)
	{
        Apply(id, item, imgLvl);

        // StartWith plays the pop at once, and OnEnableAsObservable repeats it on every re-enable;
        // DOKill stops a running one first. With popupdelay 0.2 the button waits 0.2 s, then grows
        // from 0.5 to 1 over 0.6 s.
        this.OnEnableAsObservable().StartWith(Unit.Default).Subscribe(_ =>
        {
            transform.DOKill();
            transform.localScale = Vector3.one * 0.5f;

            var seq = DOTween.Sequence().SetTarget(transform);

            seq.AppendInterval(popupdelay)
                .Append(this.transform.DOScale(1f, 0.6f).SetEase(Ease.OutBack));
        }).AddTo(this);
	}
}
