/*
 * Shows a missile count and, only when a purchase is offered, the buy button with its cost;
 * otherwise both the button and the cost text are hidden.
 */
using UnityEngine;
using UnityEngine.UI;

public class MissilesItem : MonoBehaviour
{

	public Text amount;
	public Button buttonAdd;
	public Text coastTxt;

	public void RefreshView(int count, bool showBuyBtn = false, int coast = 0)
	{
		amount.text = "AMOUNT: " + count;
		coastTxt.text = !showBuyBtn ? string.Empty : coast.ToString();
		buttonAdd.gameObject.SetActive(showBuyBtn);
		coastTxt.gameObject.SetActive(showBuyBtn);
	}
}
