/*
 * Switches between pages, each paired with a tab button. Only the chosen page is active, and its
 * tab shows tabOn. Opening and closing are also sent as analytics events.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class TabbedPages : MonoBehaviour
{
  [Serializable]
  public struct Page
  {
    public Button     tab;
    public GameObject page;
  }

  public Sprite    tabOn;
  public Sprite    tabOff;
  public List<Page> pages;

  //----------------------------------------------------------------------------------------------------
  void Start()
  {
    // Each iteration captures its own pg, so every listener keeps the index of its own tab.
    foreach (var pg in pages.Enumerated())
    {
      pg.item.tab.onClick.AddListener(() =>
      {
        Singleton<SoundMng>.Instance.PlaySound(SoundMng.SoundType.Click);
        SelectTab(pg.index);
      });
    }
    // Page 0 opens first, whatever the scene had active.
    SelectTab(0);
  }

  //----------------------------------------------------------------------------------------------------
  private void SelectTab(int num)
  {
    foreach (var pg in pages.Enumerated())
    {
      var flag = pg.index == num;
      pg.item.tab.GetComponentInChildren<Image>().sprite = !flag?tabOff:tabOn;
      pg.item.page.SetActive(flag);
    }
  }

  void OnEnable()
  {
    StartCoroutine(OpenedShop());
  }

  IEnumerator OpenedShop()
  {
    // If the object is deactivated within 0.2 seconds, Unity stops this coroutine, so "Close Shop"
    // is logged without "Shop".
    yield return new WaitForSeconds(0.2f);
    LANRIDORFlurry.Instance.pSetEventStr("Shop");
  }

  void OnDisable()
  {
    LANRIDORFlurry.Instance.pSetEventStr("Close Shop");
  }
}
