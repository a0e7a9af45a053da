/*
 * Runs a popup panel's life. Open looks up the game services, sets which reward and promo buttons
 * are visible, and builds a dimmed background behind the popup; for the pause popup it also mutes
 * sound and sets the control-scheme buttons. Close restores the time scale, plays the close
 * animation and fades the background, then after destroyTime destroys the background's texture,
 * sprite and object along with the popup. Close relies on soundMng and background from Open, and
 * Restart, MainMenu, Shop and ChangeControl also need gameController.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class PanelPopup : MonoBehaviour
{
	private GameObject background;
	public Color backgroundColor = new Color(0.03921569f, 0.03921569f, 0.03921569f, 0.6f);
	public float destroyTime = 0.5f;
	[Space(10)]
	[SerializeField] List<GameObject> rewardButtons;
	[SerializeField] List<GameObject> youtubeButtons;
	[SerializeField] List<GameObject> crosspromoButtons;
	private GameController gameController;
	private SoundMng soundMng;
    private SaverGameData saverGameData;
    private Button btnArrows, btnWheel;

	int idScene;

	public void Open()
	{
		idScene = SceneManager.GetActiveScene().buildIndex;
		// GameController is looked up only in scenes with build index above 2. Elsewhere it stays
		// null, and the save data and control-button setup are skipped.
		if (idScene > 2)
			gameController = Singleton<GameController>.Instance;
		soundMng = Singleton<SoundMng>.Instance;
		if (gameController && !gameController.isDebug)
		saverGameData = PersistentSingleton<SaverGameData>.Instance;
		CheckButtons();
		AddBackground();

		// The pause popup is recognised by its name with "(Clone)" removed, so instantiated copies
		// match too.
		if (soundMng && gameObject.name.Replace("(Clone)", string.Empty) == "PopupPause")
		{
			soundMng.Mute();

			if (gameController && !gameController.isDebug)
			{
				var buttons = GetComponentsInChildren<Button>();

				btnArrows = buttons.Where(x => x.name == "btnArrows").FirstOrDefault();
				btnWheel = buttons.Where(x => x.name == "btnWheel").FirstOrDefault();

				// A control-scheme button is disabled when its scheme is already selected: arrows
				// for typeControl 0, wheel for 2.
				if (btnArrows && !gameController.isDebug)
					btnArrows.interactable = saverGameData.gameData.typeControl != 0;

				if (btnWheel && !gameController.isDebug)
					btnWheel.interactable = saverGameData.gameData.typeControl != 2;
			}
		}
	}

	private void CheckButtons()
	{
        if (rewardButtons.Count > 0)
        {
            foreach (var btn in rewardButtons)
            {
				// A reward button shows only when IsAdsEnabled is true and GetRate for "reward"
				// plus its reward type is non-zero.
				bool rate = GBNHZinit.GetRate("reward" + btn.GetComponentInChildren<GBNHZbtnReward>().rewardType.ToString()) != 0;
				btn.SetActive(GBNHZinit.IsAdsEnabled() && rate);
			}
		}
		{
			var coolTool = PersistentSingleton<CoolTool>.Instance;

			if (youtubeButtons.Count > 0)
			{
				foreach (var btn in youtubeButtons)
				{
					// Unity's null check on coolTool comes first, so a missing instance hides
					// these buttons.
					btn.SetActive((coolTool && coolTool.youtube) == true);
				}
			}

			if (crosspromoButtons.Count > 0)
			{
				foreach (var btn in crosspromoButtons)
				{
					btn.SetActive((coolTool && coolTool.crosspromo) == true);
				}
			}
        }
    }

	public void Close()
	{
		soundMng.PlaySound(SoundMng.SoundType.Click);
		// This undoes TimeScale_0, which sets timeScale to 0.
		Time.timeScale = 1f;
		Animator animator = GetComponent<Animator>();
		// The Close animation is played only when the Open state is current; otherwise the popup
		// is destroyed without it.
		if (animator.GetCurrentAnimatorStateInfo(0).IsName("Open"))
		{
			animator.Play("Close");
		}
		RemoveBackground();
		StartCoroutine(RunPopupDestroy());
	}

	public void CloseApplication()
	{
		Application.Quit();
	}

	IEnumerator RunPopupDestroy()
	{
		yield return new WaitForSeconds(destroyTime);

		if (soundMng && gameObject.name.Replace("(Clone)", string.Empty) == "PopupPause")
		{
			soundMng.UnMute();
		}

		// The background's texture and sprite were made for this popup and go with it.
		Sprite sprite = background.GetComponent<Image>().sprite;
		Destroy(sprite.texture);
		Destroy(sprite);
		Destroy(background);
		Destroy(gameObject);
	}

	private void AddBackground()
	{
		// A 1×1 texture in backgroundColor becomes a sprite stretched to the canvas size. It fades
		// in over 0.4 s on unscaled time, so it still fades while timeScale is 0.
		Texture2D texture = new Texture2D(1, 1);
		texture.SetPixel(0, 0, backgroundColor);
		texture.Apply();
		background = new GameObject("PopupBackground");
		Image image = background.AddComponent<Image>();
		Rect rect = new Rect(0f, 0f, texture.width, texture.height);
		Sprite sprite = Sprite.Create(texture, rect, new Vector2(0.5f, 0.5f), 1f);
		image.material.mainTexture = texture;
		image.sprite = sprite;
		image.canvasRenderer.SetAlpha(0f);
		image.CrossFadeAlpha(1f, 0.4f, true);
		// The debug run in game scenes uses the scene's CanvasUI; every other case uses the canvas
		// held by SaverGameData.
		Canvas canvas = idScene > 2 && gameController && gameController.isDebug ? GameObject.Find("CanvasUI").GetComponent<Canvas>() : PersistentSingleton<SaverGameData>.Instance.Canvas;
		background.transform.localScale = Vector3.one;
		background.GetComponent<RectTransform>().sizeDelta = canvas.GetComponent<RectTransform>().sizeDelta;
		background.transform.SetParent(canvas.transform, false);
		// When the popup shares this canvas as parent, taking its sibling index puts the
		// background just before it, so the background draws beneath the popup.
		background.transform.SetSiblingIndex(transform.GetSiblingIndex());
	}

	private void RemoveBackground()
	{
		Image component = background.GetComponent<Image>();
		if (component != null)
		{
			// This fade uses scaled time, which runs because Close has already set timeScale back
			// to 1.
			component.CrossFadeAlpha(0f, 0.2f, false);
		}
	}

	public void Restart()
	{
		Close();
		gameController.LoadRestart();
	}

	public void MainMenu()
	{
		Close();
		gameController.LoadMenu(false);
	}

	public void Shop()
	{
		Close();
		gameController.LoadMenu(true);
	}

	private void TimeScale_0()
	{
		Time.timeScale = 0;
	}

	public void ChangeControl(int index)
	{
		soundMng.PlaySound(SoundMng.SoundType.Click);
		gameController.ChangeControl(index);

		if (btnArrows && !gameController.isDebug)
			btnArrows.interactable = saverGameData.gameData.typeControl != 0;

		if (btnWheel && !gameController.isDebug)
			btnWheel.interactable = saverGameData.gameData.typeControl != 2;
	}
}
