/*
 * Serializable save state of one country: whose it is, infection and relation, two army counts
 * with a recovery baseline, income and building levels, card, spy records and timed card effects.
 */
using System;
using System.Collections.Generic;

[Serializable]
public class Country_Data
{
    public bool playerCountry;
    public bool zombieCountry;
    public float infection;
    public float relation;

    public long army1;
    public long army2;
    public long startArmy1;
    public int startArmyTurns;

    public int income;
    public int incomeLevel;
    public float growthMultiplier;
    public int[] buildingLevels;
    public bool hasBonusCmd;

    public int cardType;
    public int cardResource;

    public int spyLevel;
    public long lastSpied;
    public long spiedArmy;

    public List<CountryEffect> effects;
}
