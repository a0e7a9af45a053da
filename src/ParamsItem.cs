/*
 * Shows an upgrade level as a bar filled to currentLvl out of maxLvl; the buy button and cost are
 * visible only when a purchase is offered.
 */
using UnityEngine;
using UnityEngine.UI;

public class ParamsItem : MonoBehaviour
{

	[SerializeField] private Bar bar;
	public Button buttonAdd;
	[SerializeField] private Text coastTxt;

	public void RefreshView(int currentLvl, int maxLvl, bool showBuyBtn = false, int coast = 0)
	{
		bar.MaxValue = maxLvl;
		bar.Fill = currentLvl;
		coastTxt.text = !showBuyBtn ? string.Empty : coast.ToString();
		buttonAdd.gameObject.SetActive(showBuyBtn);
		coastTxt.gameObject.SetActive(showBuyBtn);
	}
}
