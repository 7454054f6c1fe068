using UnityEngine;

/// <summary>
/// A weighted pick: value i comes out with chance percents[i] / the sum of percents.
/// </summary>
public class PercentGroup
{
    private int[] percents;
    private int[] values;

    public PercentGroup(int[] pPercents, int[] pValues)
    {
        percents = pPercents;
        values = pValues;
    }

    public int GetRandom()
    {
        int total = 0;
        foreach (int p in percents)
        {
            total += p;
        }
        int roll = Random.Range(0, total);
        for (int i = 0; i < percents.Length; i++)
        {
            roll -= percents[i];
            if (roll < 0)
            {
                return values[i];
            }
        }
        return values[values.Length - 1];
    }
}
