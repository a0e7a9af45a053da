/*
 * A pooled turret projectile. SetParams must be called each time the bullet is taken from the
 * pool: it pushes the bullet forward and re-arms it. The first collision applies damage to any
 * GameCar parent, may leave a pooled hit effect, then resets the bullet and returns it to the
 * pool.
 */
using System;
using MarchingBytes;
using UnityEngine;
using Object = UnityEngine.Object;

public class TurelBullet : MonoBehaviour
{
  public Rigidbody rgdBody;
  public GameObject visualBody;

  public string poolNameHit = "TurretBulletHit";

  private float damage = 0;
  private GameCar owner = null;
  /// <summary>
  /// Guards against more than one hit per launch; it stays true until SetParams clears it.
  /// </summary>
  private bool   isDamage = false;
  //----------------------------------------------------------------------------------------------------
  private void OnCollisionEnter(Collision collision)
  {
    if (isDamage) return;
    var car = collision.gameObject.GetComponentInParent<GameCar>();
    if (car) car.ApplyDamage(damage, owner);
    // A hit effect appears on about half of the hits.
    if (UnityEngine.Random.value <= 0.5f)
    {
      var effect      = EasyObjectPool.instance.GetObjectFromPool(poolNameHit, collision.contacts[0].point, Quaternion.LookRotation(collision.contacts[0].normal, gameObject.transform.forward));
      // Parenting the effect to the hit object makes it move with that object.
      effect.transform.parent = collision.gameObject.transform;
    }
    // Velocity is zeroed before pooling because AddForce in SetParams adds to whatever velocity
    // remains.
    rgdBody.velocity = Vector3.zero;
    isDamage         = true;
    owner            = null;
    visualBody.SetActive(false);
    gameObject.transform.parent = EasyObjectPool.instance.gameObject.transform;
    gameObject.transform.position = Vector3.zero;
    gameObject.transform.rotation = Quaternion.identity;
    EasyObjectPool.instance.ReturnObjectToPool(gameObject);
  }

  //----------------------------------------------------------------------------------------------------
  public void SetParams(float bulletSpeed, float damage, GameCar owner)
  {
    this.damage = damage;
    rgdBody.AddForce(transform.forward*bulletSpeed);
    this.owner = owner;
    isDamage = false;
    // About a quarter of bullets stay invisible but still deal damage.
    if (UnityEngine.Random.value <= 0.75f) visualBody.SetActive(true);
  }
}
