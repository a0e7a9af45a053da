/*
 * Serializable pair of floats holding a starting health value and a health step.
 */
using System;
using UnityEngine;

[Serializable]
public struct HealthData {
    public float healthStart;
    public float healthStep;
}
