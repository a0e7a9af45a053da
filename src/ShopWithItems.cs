/*
 * Runs a shop screen that lists purchasable cars from the saved game data and shows one previewed
 * item in a detail panel. Awake clones one template ShopItem per data entry, fills each one, and
 * wires its button to OnNavigateItem. OnNavigateItem fills the panel and rebinds the single action
 * button. That button either buys the item or selects it. Buy and Select both write the shared
 * currentItem, redraw the panel, and refresh every list entry. Sprites come from itemsDataSprite
 * by the same index as itemsData, so that list needs at least as many entries.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using UniRx;
using UniRx.Triggers;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Магазин, который отображает инвентарь и позволяет покупать предметы магазина.
/// </summary>
public class ShopWithItems : MonoBehaviour
{
  //----------------------------------------------------------------------------------------------------
  [Serializable]
  public struct ItemInShop
  {
    public string name;
    public string description;
    public Sprite sprite;
    public int cost;
  }

  public Transform   shopItemsParent;
  /// <summary>
  /// Points at the saved list, so writes such as isBought change the save data directly.
  /// </summary>
  private List<CarData> itemsData;
  public List<Sprite> itemsDataSprite;
  /// <summary>
  /// The index of the chosen item, shared with the saved game data.
  /// </summary>
  private IntReactiveProperty currentItem;
  private List<ShopItem> shopItems;

  /// <summary>
  /// Called with the index whenever Select receives a non-negative index.
  /// </summary>
  public ShopCallback onSelectItem = null;

  public enum TypeItems
  {
    Cue,
    Table
  }

  public TypeItems typeItems;

  /// <summary>
  /// The item name is appended after a space to build the analytics event string in Buy.
  /// </summary>
  public string flurryPrefix = "Buy REPLACE_ME";
  /// <summary>
  /// Key passed to GBNHZshow after a paid purchase; an empty string turns that call off.
  /// </summary>
  public string gbnhzshowOnBuy = "buyitem";

  [Header("Navigate Item")]
  [SerializeField]
  private Image  navigateItem_image;
  [SerializeField]
  private Text   navigateItem_nameText;
  [SerializeField]
  private Text   navigateItem_descriptionTxt;
  [SerializeField]
  private GameObject navigateItem_icoImage;
  [SerializeField]
  private Text   navigateItem_priceTxt;
  [SerializeField]
  private Text   navigateItem_selectTxt;
  [SerializeField]
  private Button navigateItem_button;
  [SerializeField]
  private Sprite navigateItem_buttonSpriteBuy;
  [SerializeField]
  private Sprite navigateItem_buttonSpriteSelect;

  //----------------------------------------------------------------------------------------------------
  protected virtual void Awake()
  {
    // Both cases read the same car list and current car, so typeItems does not change the data
    // source here.
    switch (typeItems)
    {
      case TypeItems.Cue:
        itemsData    = SaverGameData.Instance.gameData.cars;
        currentItem = SaverGameData.Instance.gameData.currentCar;
        break;
      case TypeItems.Table:
        itemsData    = SaverGameData.Instance.gameData.cars;
        currentItem = SaverGameData.Instance.gameData.currentCar;
        break;
    }

    var item = shopItemsParent.GetComponentInChildren<ShopItem>();
    // With no template or no data, nothing is built and shopItems stays null.
    if (item == null || itemsData.Count < 1) return;

    // The existing child is reused as entry 0, so three data items give one original plus two
    // clones.
    shopItems = new List<ShopItem> {item};
    
    for (var i = 1; i < itemsData.Count; i++)
    {
      var newItem = Instantiate(item.gameObject, shopItemsParent).GetComponent<ShopItem>();
      shopItems.Add(newItem);
    }

    for (var i = 0; i < shopItems.Count; i++)
      shopItems[i].Apply(i, itemsData[i], itemsDataSprite[i], 0.05f*i);

    foreach (var shopItem in shopItems)
    {
      // StartWith fires each subscription at once, so OnNavigateItem runs for every item in turn
      // here; the next call then leaves the current item on the panel.
      shopItem.btn.OnClickAsObservable().StartWith(new Unit()).Subscribe(_ => { OnNavigateItem(shopItem.id); }).AddTo(this);
    }
    OnNavigateItem(currentItem.Value);

    // Replays the panel's pop-in scale animation on this call and on every later OnEnable.
    this.OnEnableAsObservable().StartWith(new Unit()).Subscribe(_ =>
    {
      // Killing tweens first stops a running pop from fighting the reset to half scale.
      navigateItem_image.transform.parent.transform.DOKill();
      navigateItem_image.transform.parent.transform.localScale = Vector3.one*0.5f;
      DOTween.Sequence().SetTarget(navigateItem_image.transform.parent.transform).
              AppendInterval(0.05f).
              Append(navigateItem_image.transform.parent.transform.DOScale(1, 0.3f).SetEase(Ease.OutBack));
    }).AddTo(this);

    Select(currentItem.Value);
  }

  //----------------------------------------------------------------------------------------------------
  private void OnNavigateItem(int id)
  {
    var navigateItemButtonImage = navigateItem_button.GetComponent<Image>();
    navigateItem_image.sprite          = itemsDataSprite[id];
    navigateItem_nameText.text         = itemsData[id].name;
    navigateItem_descriptionTxt.text   = string.Empty;
    navigateItem_icoImage.SetActive(!itemsData[id].isBought);
    navigateItem_priceTxt.gameObject.SetActive(!itemsData[id].isBought);
    navigateItem_priceTxt.text         = itemsData[id].price.ToString();
    navigateItem_selectTxt.gameObject.SetActive(itemsData[id].isBought);
    navigateItem_selectTxt.text         = currentItem.Value != id?"SELECT":"SELECTED";
    navigateItemButtonImage.sprite     = !itemsData[id].isBought ? navigateItem_buttonSpriteBuy : navigateItem_buttonSpriteSelect;
    // The button is disabled only for the item that is already current, bought or not.
    navigateItem_button.interactable = currentItem.Value != id;

    navigateItem_image.transform.parent.transform.DOKill();
    navigateItem_image.transform.parent.transform.localScale = Vector3.one*0.5f;
    DOTween.Sequence().SetTarget(navigateItem_image.transform.parent.transform).
            AppendInterval(0.05f).
            Append(navigateItem_image.transform.parent.transform.DOScale(1, 0.3f).SetEase(Ease.OutBack));
    
    // Removing old listeners keeps one handler per click, bound to the id shown now.
    navigateItem_button.onClick.RemoveAllListeners();
    navigateItem_button.onClick.AddListener(() =>
    {
      if (!itemsData[id].isBought) Buy(id);
      else
      {
        if (currentItem.Value != id) Select(id);
        else return;
      }
    });
  }

  //----------------------------------------------------------------------------------------------------
  private void Select(int num)
  {
    // Exactly one index gets selected. Every other item shows bought or notBought from its isBought
    // flag.
    for (var i = 0; i < shopItems.Count; i++)
      shopItems[i].State = i != num ? (itemsData[i].isBought ? ShopItem.ItemState.bought : ShopItem.ItemState.notBought) : ShopItem.ItemState.selected;
    // A negative index still redraws the states but skips the callback and the stored choice.
    if (num >= 0)
    {
      onSelectItem.Invoke(num);
      currentItem.Value = num;
    }

    OnNavigateItem(num);
    RefreshView();
  }

  //----------------------------------------------------------------------------------------------------
  public void RefreshView()
  {
    // Enumerated pairs each entry with its index. This three-argument Apply leaves out the
    // staggered value used in Awake.
    foreach (var item in shopItems.Enumerated())
      item.item.Apply(item.index, itemsData[item.index], itemsDataSprite[item.index]);
  }

  //----------------------------------------------------------------------------------------------------
  protected virtual bool Buy(int num)
  {
    // If money is 200 and the price is 300, the no-money popup opens and nothing changes.
    if (SaverGameData.Instance.gameData.money.Value < itemsData[num].price)
    {
      Singleton<SceneMenuManager>.Instance.OpenPopupNoMoney();
      return false;
    }

    // With money 500 and price 300, 200 remains and the item is marked bought at once.
    SaverGameData.Instance.gameData.money.Value -= itemsData[num].price;
    itemsData[num].isBought                      =  true;
    currentItem.Value            = num;

    LANRIDORFlurry.Instance.pSetEventStr(flurryPrefix+" "+itemsData[num].name);
    // Free items skip this call even when a key is set.
    if (itemsData[num].price > 0 && gbnhzshowOnBuy != string.Empty) GBNHZshow.Instance.Show(gbnhzshowOnBuy);

    OnNavigateItem(num);
    // Select redraws the panel again and fires onSelectItem, so a purchase also counts as a
    // selection.
    Select(num);

    return true;
  }
}
