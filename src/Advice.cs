/*
 * Pairs a target with a hint shown on its nth enable.
 */
using System;
using UnityEngine;

[Serializable]
public class Advice
{
    public GameObject target;
    public GameObject advice;
    public int countEnable;
}
