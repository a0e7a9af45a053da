using UnityEngine;

public class TurelController : MonoBehaviour
{
	[HideInInspector]
	public GameCar owner;

	[Header("Target")]
	public GameCar target;

	int ammo;
	float time;

	[Header("Ammo downloadable data")]
	public int magzineSize = 30;
	public float fireDelay = 0.2f;
	public float reloadTime = 2f;
	public float ammoDamage = 5f;
	public float bulletSpeed = 500f;

	[Header("Ammo data")]
	public int totalAmmo = 500;
	public bool infiniteTotalAmmo;

	[Header("Params Aiming Target")]
	public float range = 8f;

	[SerializeField] Transform muzzle;		//точка вылета пули

	[Space(10)]
	[SerializeField] string poolName = "TurelBullet";

	void Update()
	{
		time += Time.deltaTime;

		// An empty magazine is refilled from totalAmmo reloadTime seconds after the last shot.
		if (ammo <= 0)
		{
			if (totalAmmo > 0 && time >= reloadTime)
				SetStartAmmo();
			return;
		}

		// Nothing turns or fires without a target in range; no button fires the turret.
		if (!target || Vector3.Distance(transform.position, target.transform.position) > range)
			return;

		transform.rotation = Quaternion.LookRotation(target.transform.position - transform.position, Vector3.up);

		if (time >= fireDelay)
			Fire();
	}

	void Fire()
	{
		ammo -= 1;
		time = 0;

		// The bullet flies from the muzzle straight at the target.
		var bullet = MarchingBytes.EasyObjectPool.instance.GetObjectFromPool(poolName, muzzle.position, Quaternion.LookRotation(target.transform.position - muzzle.position, Vector3.up)).GetComponent<TurelBullet>();
		bullet.transform.parent = null;
		bullet.SetParams(bulletSpeed, ammoDamage, owner);
	}

	public void SetStartAmmo()
	{
		// Loads one magazine from totalAmmo, or what is left of it; infinite ammo keeps totalAmmo
		// unchanged. With magazine 30 and total 500 this gives ammo 30, total 470.
		ammo = Mathf.Min(magzineSize, totalAmmo);
		if (!infiniteTotalAmmo)
			totalAmmo -= ammo;
	}
}
