using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Tutorial pages of the battle. Each page shows once across runs: its flag in
/// gameData.showTutorial is cleared and saved when it shows. Without a save (debug) a page shows
/// every time it is asked for.
/// </summary>
public class Tutorial : MonoBehaviour
{
    public List<GameObject> pages;  //пять страниц, id страницы - индекс в списке

    public void ShowPage(int id)
    {
        SaverGameData saverGameData = PersistentSingleton<SaverGameData>.Instance;
        GameController gameController = Singleton<GameController>.Instance;

        if (saverGameData && !(gameController && gameController.isDebug))
        {
            if (!saverGameData.gameData.showTutorial[id])
                return;

            saverGameData.gameData.showTutorial[id] = false;
            saverGameData.SaveGame();
        }

        pages[id].SetActive(true);
    }

    //для кнопки закрытия на каждой странице
    public void ClosePage(int id)
    {
        pages[id].SetActive(false);
    }
}
