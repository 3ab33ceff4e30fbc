/*
 * Orders table rows for the list: empty tables first, then four-player tables, then the rest by
 * ascending player count.
 */
using System.Collections.Generic;

internal class compareDefault : IComparer<tableCell>
{
    public int Compare(tableCell x, tableCell y)
    {
        if (y.numPlayer == 0)
        {
            return x.numPlayer == 0 ? 0 : 1;
        }

        if (y.numPlayer == 4)
        {
            if (x.numPlayer == 0)
            {
                return -1;
            }

            return x.numPlayer == 4 ? 0 : 1;
        }

        if (x.numPlayer == 0 || x.numPlayer == 4)
        {
            return -1;
        }

        return x.numPlayer.CompareTo(y.numPlayer);
    }
}
