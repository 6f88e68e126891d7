/*
 * Static helpers that share no state: a second count as short timer text, an in-place list
 * shuffle, and countries ordered by map distance from one of them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public static class Utility
{
    // countdowns and campaign times: "04:59", "1h 05m", "2d 05h"
    public static string FormatSeconds(int seconds)
    {
        // Negative input is clamped, so it shows "00:00"; for example, 90061 s reaches the day
        // branch and 3661 s remain, giving "1d 01h".
        seconds = Math.Max(seconds, 0);
        if (seconds >= 86400)
        {
            return string.Format("{0}d {1:00}h", seconds / 86400, seconds % 86400 / 3600);
        }
        if (seconds >= 3600)
        {
            return string.Format("{0}h {1:00}m", seconds / 3600, seconds % 3600 / 60);
        }
        return string.Format("{0:00}:{1:00}", seconds / 60, seconds % 60);
    }

    public static void Shuffle<T>(IList<T> list)
    {
        for (int i = list.Count - 1; i > 0; i--)
        {
            // The integer Range excludes its max, so i + 1 lets j equal i and an element may stay
            // put, which keeps every order equally likely.
            int j = UnityEngine.Random.Range(0, i + 1);
            T temp = list[i];
            list[i] = list[j];
            list[j] = temp;
        }
    }

    // the countries nearest first by their map position, the country itself at index 0
    public static List<Country> SortCountryDistance(Country[] countries, int fromCountryID)
    {
        Vector3 from = countries[fromCountryID].transform.position;
        // Ordering by a bool puts false first, so the origin country leads even when another
        // shares its position.
        return countries.OrderBy(c => c.countryID != fromCountryID)
            .ThenBy(c => Vector3.Distance(c.transform.position, from)).ToList();
    }
}
