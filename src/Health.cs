/*
 * Tracks hit points, playing a hit sound on non-lethal damage and destroying the object once
 * damage reaches or exceeds remaining health.
 */
using UnityEngine;

public class Health : MonoBehaviour {
	public float health = 100;
	public AudioClip getHitSound;
    public bool playHitSound = true;
	private AudioSource audioSourse;

	void Start () {
		audioSourse = GetComponent<AudioSource>();
	}

	public void ApplyDamage(float damage) {
		if (health - damage > 0) {
            if (playHitSound) {
                audioSourse.PlayOneShot (getHitSound);
            }
			health -= damage;
		} else {
			health = 0;
			Destroy(gameObject);
		}
	}
}
