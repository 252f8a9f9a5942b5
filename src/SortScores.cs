/*
 * An extension method that sorts a score list in place: more Kills come first, and ties go to
 * fewer Deaths.
 */
using System.Collections.Generic;
using UnityEngine;

public static class SortScores
{
    public static void NetworkSort(this List<NetworkScores> scores)
    {
        // For example, (5 kills, 2 deaths), (5, 3) and (4, 0) sort in that order; entries that
        // compare equal may swap places.
        scores.Sort((x, y) =>
        {
            if (x.Kills < y.Kills)
                return 1;
            else if (x.Kills == y.Kills)
            {
                if (x.Deaths > y.Deaths)
                    return 1;
                else if (x.Deaths == y.Deaths)
                    return 0;
                else
                    return -1;
            }
            else
                return -1;
        });
        Debug.Log("Noice");
    }
}
