/*
 * Keeps the player's missile button in step with the MissileController. UniRx observers poll its
 * ammo, reserve, reload bar and target each frame and recompute the button state. A click sets
 * canFire, which the controller's FixedUpdate acts on. Within this class the State setter is the
 * only place the button's interactability, icon and tint change.
 */
using UnityEngine;
using UnityEngine.UI;
using UniRx;

public class MissilePlayerRun : MonoBehaviour
{

	GameCar player;

	[Header("Visuals")]
	[SerializeField]
	Image ico;
	[SerializeField]
	Image bar;
	[SerializeField]
	Text counter;
	[SerializeField]
	Button btn;
	[Space(10)]
	[SerializeField]
	Sprite icoFire;
	[SerializeField]
	Sprite icoSearch;
	Color mainColor;

	enum StateBtn
    {
		CanFire,
		NoCanFire,
		CanSpecialFire,
		NoCanSpecialFire
    }

	StateBtn _stateBtn;
	StateBtn State
    {
        get
        {
			return _stateBtn;
        }
		set
        {
            switch (value)
            {
				case StateBtn.CanFire:
					btn.interactable = true;
					ico.sprite = icoFire;
					ico.color = mainColor;
					break;
				case StateBtn.NoCanFire:
					btn.interactable = false;
					ico.sprite = icoSearch;
					ico.color = mainColor;
					break;
				case StateBtn.CanSpecialFire:
					btn.interactable = true;
					ico.sprite = icoFire;
					ico.color = Color.yellow;
					break;
				case StateBtn.NoCanSpecialFire:
					btn.interactable = false;
					ico.sprite = icoSearch;
					ico.color = Color.yellow;
					break;
			}
			_stateBtn = value;
		}
    }

	void SetStateFromCount(int num)
    {
		counter.text = num.ToString();

		// The button is enabled only with missiles left, a target assigned and the reload bar
		// full. A pending special shot tints the icon yellow in both states.
		if (num == 0 || !player.missileController.target || player.missileController.barReload < 1f)
        {
			State = player.missileController.isSpecialFire ? StateBtn.NoCanSpecialFire : StateBtn.NoCanFire;
		}
        else
        {
			State = player.missileController.isSpecialFire ? StateBtn.CanSpecialFire : StateBtn.CanFire;
		}
    }

	void Start()
	{
		player = Singleton<GameController>.Instance.player;
		mainColor = ico.color;
		SetStateFromCount(player.missileController.ammo + player.missileController.totalAmmo);

		// TotalAmmo
		player.missileController.ObserveEveryValueChanged(x => x.totalAmmo).Subscribe(totalAmmo => {
			var num = totalAmmo + player.missileController.ammo;
			SetStateFromCount(num);
		})
			.AddTo(this);

		// Ammo
		player.missileController.ObserveEveryValueChanged(x => x.ammo)
			.Where(x => player.missileController.totalAmmo == 0)
			.Subscribe(x => {
				// This runs only when the reserve is zero, so the magazine count alone equals the
				// total.
				SetStateFromCount(x);
			})
			.AddTo(this);

		// BarReload
		player.missileController.ObserveEveryValueChanged(x => x.barReload).
			Subscribe(x => {
				bar.fillAmount = x;
				// State is recomputed only when the bar and the button disagree: the bar drops
				// below 1 while the button is enabled, or reaches 1 while it is disabled. It is
				// not recomputed on every step of the refill.
				if (btn.interactable == true && x < 1f || btn.interactable == false && x >= 1f)
				{
					SetStateFromCount(player.missileController.ammo + player.missileController.totalAmmo);
				}
			})
			.AddTo(this);

		// Target
		player.missileController.ObserveEveryValueChanged(x => x.target).
			Subscribe(x => {
				SetStateFromCount(player.missileController.ammo + player.missileController.totalAmmo);
			})
			.AddTo(this);

		btn.onClick.AddListener(() => {
			// The controller keeps firing until its next reload finishes and clears canFire.
			player.missileController.canFire = true;
		});
	}

}
