/*
 * Aims a missile turret at its target and launches pooled MissileBullet objects. Update turns the
 * weapon toward a target within range, advances the fire-delay timer and refills the reload bar.
 * FixedUpdate casts a ray from the launch point, drives the laser line and the player's aim
 * marker, and calls Fire while canFire is set; a bot also needs the ray to hit its target and must
 * not be fleeing. Fire spends the magazine, and an empty magazine starts Reload, whose coroutine
 * refills ammo from totalAmmo after reloadTime and clears canFire.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class MissileController : MonoBehaviour
{
	[HideInInspector]
	public GameCar owner;

	[Header("Target")]
	public GameCar target;
	public bool infiniteTotalAmmo;
	public bool isSpecialFire;

	/// <summary>
	/// This class clears canFire only when a reload finishes, so one press keeps firing on every
	/// allowed physics step until the magazine empties and reloads.
	/// </summary>
	public bool canFire;
	bool reloading;
	/// <summary>
	/// Seconds since the last shot; Update stops adding once it passes fireDelay, and Fire needs it
	/// above fireDelay.
	/// </summary>
	float time;

	[Header("Ammo downloadable data")]
	public int magzineSize = 1;
	public float fireDelay = 1f;
	public float reloadTime = 10.6f;
	public float ammoDamage = 18f;
	public float bulletSpeed = 500f;

	[Header("Ammo data")]
	public int totalAmmo = 2;
	public int ammo = 1;

	public bool onlyHorizontalRotation;
	[Header("Params Aiming Target")]
	public float range = 8f;
	public float rotationSpeed = 5f;
	public float clampAngle = 120f;
	public float heightAim = 0.4f;

	public Transform raycastStartPoint;
	public List<Transform> visualTurels;
    public List<ParticleSystem> fxsFire;
	LineRenderer lineRenderer;

	[Space(10)]
	public string poolName = "MissileBullet";

	[Header("Audio")]
	public AudioClip fire;
	public AudioClip reload;
	public AudioClip outOfAmmo;
	AudioSource audioSource;

	[Header("VisualGameObjects")]
	public bool showLaser = true;
	/// <summary>
	/// Reload progress from 0 to 1: Reload sets it to 0, Update refills it, and the HUD treats any
	/// value below 1 as not ready.
	/// </summary>
	public float barReload = 1f;
	[Space(10)]
	public GameObject aim;

	void Start()
	{
		lineRenderer = raycastStartPoint.GetComponent<LineRenderer>();
		audioSource = GetComponent<AudioSource>();
		if (owner.typeCar == GameCar.TypeCar.Player)
		{
			aim = Singleton<GameController>.Instance.aimMissile.gameObject;
		}
		barReload = 1f;
	}

	void Update()
	{
		if (TargetInRange())
		{
			Vector3 targetRotation = target.transform.position + (Vector3.up * heightAim);
			Quaternion weaponRotation = Quaternion.LookRotation(targetRotation - transform.position, Vector3.up);
			transform.rotation = Quaternion.Lerp(transform.rotation, weaponRotation, rotationSpeed * Time.deltaTime);
			// Pitch is clamped to 40% of clampAngle (2° when only horizontal rotation is allowed),
			// yaw to clampAngle and roll to 0; with clampAngle 120, pitch stays within ±48° and
			// yaw within ±120°.
			transform.localRotation = ClampRotationAroundXYZAxis(transform.localRotation, !onlyHorizontalRotation ? clampAngle * 0.4f : 2f, clampAngle, 0);
			foreach (var turel in visualTurels)
			{
				turel.rotation = transform.rotation;
			}
		}
		if (time <= fireDelay)
		{
			time += Time.deltaTime;
		}
		if (barReload < 1f)
		{
			// With reloadTime 10.6 the bar gains about 0.094 per second and reaches 1 after 10.6
			// s, the same wait as ReloadAfterDelay.
			barReload += (1f / reloadTime) * Time.deltaTime;
		}
		else
		{
			barReload = 1f;
		}
	}

	bool TargetInRange()
	{
		if (target && Vector3.Distance(raycastStartPoint.position, target.transform.position + (Vector3.up * heightAim)) < range)
		{
			return true;
		}
		return false;
	}

	void FixedUpdate()
	{
		if (!target)
		{
			if (lineRenderer.enabled)
				lineRenderer.enabled = false;

			if (aim)
				aim.SetActive(false);

			return;
		}

		if (lineRenderer.enabled && !showLaser)
			lineRenderer.enabled = false;
		if (!lineRenderer.enabled && showLaser)
			lineRenderer.enabled = true;

		RaycastHit hit;
		// The ray follows the launch point's forward, so what gets hit depends on where the turret
		// points now, not on the target's direction.
		if (Physics.Raycast(raycastStartPoint.position, raycastStartPoint.forward, out hit, range))
		{
			if (showLaser)
				lineRenderer.SetPosition(1, new Vector3(0, 0, hit.distance));
			if (owner.typeCar == GameCar.TypeCar.Player)
			{
				var car = hit.collider.gameObject.GetComponentInParent<GameCar>();
				if (car && car != owner)
				{
					var pos = Camera.main.WorldToScreenPoint(car.detector.transform.position);
					// A negative z means the car is behind the camera, so the marker is left as it
					// was.
					if (pos.z >= 0)
                    {
						aim.SetActive(true);
						aim.transform.position = (Vector2)pos;
					}
				}
				else
					aim.SetActive(false);

				if (canFire)
					Fire(hit.point, hit.collider.gameObject);
            }
			if (owner.typeCar == GameCar.TypeCar.Bot)
			{
				if (canFire && hit.collider.gameObject == target.gameObject)
                {
					// The ray must hit the target's own GameObject, not a child collider.
					if (owner.botMove.TypeBotMove != BotMove.TypeMove.Flee)
						Fire(hit.point, hit.collider.gameObject);
				}
			}
		}
		else
		{
			// When the ray hits nothing the laser is drawn at full range and the player can still
			// fire at empty space; a bot holds its shot.
			if (showLaser)
				lineRenderer.SetPosition(1, new Vector3(0, 0, range));
			if (canFire && owner.typeCar == GameCar.TypeCar.Player)
				Fire();
		}
	}

	void Fire()
	{
		Fire(Vector3.zero, null);
	}

	void Fire(Vector3 hitPoint, GameObject hitObject)
	{
		if (reloading)
			return;
		
		if (ammo > 0)
		{
			if (time > fireDelay)
			{
				ammo -= 1;

				// With one or no effect the first is used, and with several a random one is picked
				// by sorting on random keys. With an empty list Fire returns here after ammo has
				// already been decremented.
				var pss = fxsFire.Count <= 1 ? fxsFire.FirstOrDefault() : fxsFire.OrderBy(_ => Random.value).First();

				if (pss == null) return;

				pss.Stop();
				pss.Play();

				var missile = MarchingBytes.EasyObjectPool.instance.GetObjectFromPool(poolName, pss.transform.position, pss.transform.rotation).GetComponent<MissileBullet>();
				missile.transform.parent = null;
				missile.SetParams(bulletSpeed, ammoDamage, owner, isSpecialFire);				
				
				if (owner.typeCar == GameCar.TypeCar.Player)
				if (!Singleton<GameController>.Instance.isDebug)
				PersistentSingleton<SaverGameData>.Instance.gameData.missileCount.Value -= 1;

				if (isSpecialFire)
					isSpecialFire = false;

				time = 0;
				Play_Fire();
			}
		}
		else
		{
			Play_OutOfAmmo();
			// Later calls return early while reloading is true, so the sound and reload start once
			// per empty magazine.
			Reload();
		}
	}

	public void Reload()
	{
		reloading = true;
		barReload = 0;
		if (reloadTime > 0) Play_Reload();
		StartCoroutine(ReloadAfterDelay());
	}

	/// <summary>
	/// Example: magzineSize 1 and totalAmmo 2 give ammo 1 and totalAmmo 1, while magzineSize 3 and
	/// totalAmmo 2 give ammo 2 and totalAmmo 0. With infiniteTotalAmmo the reserve is not reduced,
	/// and an empty reserve becomes one magazine.
	/// </summary>
	public void SetStartAmmo()
	{
        if (totalAmmo > 0)
        {
			if (magzineSize >= totalAmmo)
            {
				ammo = totalAmmo;
				totalAmmo = !infiniteTotalAmmo ? 0 : totalAmmo;
            }
            else
            {
				ammo = magzineSize;
				totalAmmo = !infiniteTotalAmmo ? totalAmmo - magzineSize : totalAmmo;
			}
		}
        else
        {
			ammo = 0;
			if (infiniteTotalAmmo)
            {
				ammo = magzineSize;
				totalAmmo = magzineSize;
			}
		}
	}

	IEnumerator ReloadAfterDelay()
	{
		yield return new WaitForSeconds(reloadTime);
		// A full magazine is taken only when the reserve holds more than one magazine; otherwise
		// all of it is taken. Example with magzineSize 1: totalAmmo 2 gives ammo 1 and reserve 1,
		// and totalAmmo 1 gives ammo 1 and reserve 0.
		if (totalAmmo - magzineSize > 0)
		{
			if (!infiniteTotalAmmo)
				totalAmmo -= magzineSize;
			ammo = magzineSize;
		}
		else
		{
			ammo = totalAmmo;
			if (!infiniteTotalAmmo)
				totalAmmo = 0;
		}

		if (!Singleton<GameController>.Instance.isDebug)
		if (owner.typeCar == GameCar.TypeCar.Player)
			PersistentSingleton<SaverGameData>.Instance.gameData.missileCount.Value = ammo + totalAmmo;

		barReload = 1f;
		reloading = false;
		canFire = false;
	}

	public void Play_Fire()
	{
		if (fire)
		{
			audioSource.PlayOneShot(fire);
		}
	}

	public void Play_Reload()
	{
		if (reload)
		{
			audioSource.PlayOneShot(reload);
		}
	}

	public void Play_OutOfAmmo()
	{
		if (outOfAmmo)
		{
			audioSource.PlayOneShot(outOfAmmo);
		}
	}

	/// <summary>
	/// Dividing by w turns each component into the tangent of a half-angle. Atan times 114.59156
	/// (360/π) gives degrees, which are clamped and turned back with tan(angle × π/360). W is left
	/// at 1, not renormalized.
	/// </summary>
	Quaternion ClampRotationAroundXYZAxis(Quaternion q, float clampAngleX, float clampAngleY, float clampAngleZ)
	{
		q.x /= q.w;
		q.y /= q.w;
		q.z /= q.w;
		q.w = 1.0f;

		float angleX = 114.59156f * Mathf.Atan(q.x);
		float angleY = 114.59156f * Mathf.Atan(q.y);
		float angleZ = 114.59156f * Mathf.Atan(q.z);

		angleX = Mathf.Clamp(angleX, -clampAngleX, clampAngleX);
		angleY = Mathf.Clamp(angleY, -clampAngleY, clampAngleY);
		angleZ = Mathf.Clamp(angleZ, -clampAngleZ, clampAngleZ);

		q.x = Mathf.Tan(0.008726646f * angleX);
		q.y = Mathf.Tan(0.008726646f * angleY);
		q.z = Mathf.Tan(0.008726646f * angleZ);

		return q;
	}

	Quaternion ClampRotationAroundXAxis(Quaternion q, float clampAngleX)
	{
		q.x /= q.w;
		q.y /= q.w;
		q.z /= q.w;
		q.w = 1.0f;

		float angleX = 114.59156f * Mathf.Atan(q.x);
		angleX = Mathf.Clamp(angleX, -clampAngleX, clampAngleX);
		q.x = Mathf.Tan(0.008726646f * angleX);

		return q;
	}

	Quaternion ClampRotationAroundYAxis(Quaternion q, float clampAngleY)
	{
		q.x /= q.w;
		q.y /= q.w;
		q.z /= q.w;
		q.w = 1.0f;

		float angleY = 114.59156f * Mathf.Atan(q.y);
		angleY = Mathf.Clamp(angleY, -clampAngleY, clampAngleY);
		q.y = Mathf.Tan(0.008726646f * angleY);

		return q;
	}

	Quaternion ClampRotationAroundZAxis(Quaternion q, float clampAngleZ)
	{
		q.x /= q.w;
		q.y /= q.w;
		q.z /= q.w;
		q.w = 1.0f;

		float angleZ = 114.59156f * Mathf.Atan(q.z);
		angleZ = Mathf.Clamp(angleZ, -clampAngleZ, clampAngleZ);
		q.z = Mathf.Tan(0.008726646f * angleZ);

		return q;
	}
}
