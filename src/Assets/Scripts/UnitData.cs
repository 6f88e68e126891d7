/*
 * Serializable holder of three public values: one float, two ints.
 */
using System;

[Serializable]
public class UnitData
{
    public float cost;
    public int income;
    public int buildTime;
}
