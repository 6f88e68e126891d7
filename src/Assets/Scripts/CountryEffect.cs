using System;

// A card's effect on a country until endTime (DateTime ticks).
[Serializable]
public class CountryEffect
{
    public int id;
    public long endTime;
}
