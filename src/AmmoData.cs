/*
 * Serializable struct holding cartridge, speed, and start/step pairs for recharge and damage.
 */
using System;
using UnityEngine;

[Serializable]
public struct AmmoData {
    public int cartridge;
    public float speed;

    public float rechargeStart;
    public float rechargeStep;

    public float damageStart;
    public float damageStep;
}
