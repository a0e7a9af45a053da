/*
 * Drives one pooled missile through a single flight. The launcher calls SetParams to set damage,
 * push the body forward and keep the collider a trigger for the first 0.1 s. The first collision
 * then damages any GameCar it hit, spawns a hit effect from the pool and plays an explosion sound.
 * It then resets motion, position and skin and returns the object to the pool. The isDamage flag
 * is set on impact and cleared by SetParams, so each launch can hit only once.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class MissileBullet : MonoBehaviour
{

	GameCar owner;
	Rigidbody rgdBody;
	Collider colid;
	float damage;

	[Header("Skins")]
	[SerializeField]
	List<Material> skins;
	[SerializeField]
	List<Renderer> renderers;

	private SoundMng soundMng;

	public string poolNameHit = "MissileBulletHit";

	bool isDamage;

	void Awake()
	{
		rgdBody = GetComponent<Rigidbody>();
		colid = GetComponent<Collider>();
		soundMng = SoundMng.Instance;
	}

	public void SetSkin(int id)
	{
		// Index 0 is the normal skin and index 1 the special one, so at least two skins are
		// needed. The material array is copied and reassigned whole, because writing into the
		// array returned by sharedMaterials does not change the renderer.
		if (renderers == null || renderers.Count == 0 || skins == null || skins.Count < 2)
			return;

		foreach (var render in renderers)
		{			
			var newMaterial = new Material[render.sharedMaterials.Length];   
			for (int i = 0; i < newMaterial.Length; i++)
			{
				newMaterial[i] = render.sharedMaterials[i];
			}
			newMaterial[0] = skins[id];
			render.sharedMaterials = newMaterial;
		}
	}

	void OnCollisionEnter(Collision collision)
	{
		// Contacts that arrive after the first impact but before the object is back in the pool
		// are ignored.
		if (isDamage)
			return;		

		var car = collision.gameObject.GetComponentInParent<GameCar>();
		if (car)
			car.ApplyDamage(damage, owner);

		MarchingBytes.EasyObjectPool.instance.GetObjectFromPool(poolNameHit, collision.contacts[0].point, Quaternion.identity);

		if (!soundMng)
			soundMng = SoundMng.Instance;

		isDamage = true;
		soundMng.PlaySound(SoundMng.SoundType.Boom);		
		rgdBody.velocity = Vector3.zero;
		gameObject.transform.position = Vector3.zero;
		gameObject.transform.rotation = Quaternion.identity;
		SetSkin(0);
		MarchingBytes.EasyObjectPool.instance.ReturnObjectToPool(gameObject);
	}

	public void SetParams(float bulletSpeed, float damage, GameCar owner, bool isSpecial = false)
	{
		// A special shot deals 100000 damage instead of the given value.
		this.damage = !isSpecial ? damage : 100000f;
		rgdBody.AddForce(transform.forward * bulletSpeed);
		if (isSpecial)
		{
			SetSkin(1);
		}		
		this.owner = owner;
		// While the collider is a trigger the missile gets no OnCollisionEnter, so contacts in the
		// 0.1 s after launch do no damage.
		colid.isTrigger = true;
		StartCoroutine(StartDelay());
		isDamage = false;
	}

	IEnumerator StartDelay()
	{
		yield return new WaitForSeconds(0.1f);
		colid.isTrigger = false;
	}
}
