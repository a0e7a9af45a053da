/*
 * Fills the end-of-race popup's text fields once, at Start, from the player's end-of-race
 * statistics held by the GameController singleton.
 */
using UnityEngine;
using UnityEngine.UI;

public class PopupEndRace : MonoBehaviour
{
    [SerializeField]
    Text txtDestroyed, txtAssistance, txtTotal, txtPlace, txtMoney;

    void Start()
    {
        var onEndRace = Singleton<GameController>.Instance.battleStatistics.playerOnEndRace;
        txtDestroyed.text = onEndRace.destroyed.ToString();
        txtAssistance.text = onEndRace.assistance.ToString();
        txtTotal.text = onEndRace.totally.ToString();
        // Place is stored zero-based, so a place of 0 is shown as 1.
        txtPlace.text = (onEndRace.place + 1).ToString();

        txtMoney.text = onEndRace.battleReward.ToString();
    }
}
