/*
 * Holds a counter that callers step by a given amount or reset to a random wait.
 */
using UnityEngine;

public class RiumCharacter_Count
{
    public int count;
    public int minWait;
    public int maxWait;

    public RiumCharacter_Count(int min, int max)
    {
        count = 0;
        minWait = min;
        maxWait = max;
    }

    public void CountDown(int value = -1)
    {
        count += value;
    }
    public int GetCount()
    {
        return count;
    }
    public void SetRandomWait()
    {
        // Unity's integer Random.Range excludes maxWait, so limits 10 and 20 give 10 to 19.
        count = Random.Range(minWait, maxWait);
    }



}
