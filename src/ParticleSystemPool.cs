/*
 * Keeps a fixed pool of inactive copies of a template particle system, parented to this object,
 * and plays whichever copy has finished at a requested position. The pool is built in Start, so
 * GetFreeParticleSystem must not be called before then.
 */
using System.Linq;
using UnityEngine;

public class ParticleSystemPool : MonoBehaviour
{
    public ParticleSystem system;
    public int poolAmount;

    ParticleSystem[] systems;

    ParticleSystem GetParticleSystemClone()
    {
        var tmp = Instantiate(system.gameObject);
        tmp.transform.parent = this.gameObject.transform;
        tmp.SetActive(false);
        return tmp.GetComponent<ParticleSystem>();
    }

    void Start()
    {
        systems = new ParticleSystem[poolAmount];
        // The empty array only supplies poolAmount slots, and each one is replaced with a fresh
        // clone.
        systems = systems.Select(x => GetParticleSystemClone()).ToArray();
    }

    public ParticleSystem GetFreeParticleSystem()
    {
        // LINQ First throws InvalidOperationException when every pooled system is still alive, and
        // on every call if poolAmount is zero.
        ParticleSystem first = systems.First(p => !p.IsAlive());
        first.gameObject.SetActive(true);
        return first;
    }

    public void DrawEffectAtWorldCoordinates(Vector3 position)
    {
        ParticleSystem system = GetFreeParticleSystem();
        system.transform.position = position;
        system.Play();
    }


}
