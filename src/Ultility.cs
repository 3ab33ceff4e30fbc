/*
 * Number formatting for coin amounts (Vietnamese grouping: 1.000.000), the chip values of the
 * casino tables and Facebook avatars.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine.UI;

public static class Ultility
{
    private static readonly CultureInfo viVN = CultureInfo.GetCultureInfo("vi-VN");

    /// <summary>
    /// Values of the four chip buttons of the casino tables for chip type 0 (5K, 20K, 100K, 500K);
    /// chip type 1 uses a tenth of each (500, 2K, 10K, 50K).
    /// </summary>
    public static int[] listMoney = new int[] { 5000, 20000, 100000, 500000 };

    public static string FormatNumber(this long value)
    {
        return value.ToString("N0", viVN);
    }

    public static string FormatNumber(this int value)
    {
        return FormatNumber((long)value);
    }

    /// <summary>The amount with its sign: "+1.000", "-1.000", "0".</summary>
    public static string CoinToString(long value)
    {
        return (value > 0 ? "+" : value < 0 ? "-" : string.Empty) + CoinToStringNoMark(value);
    }

    /// <summary>The amount without a sign: "1.000" for 1000 and for -1000.</summary>
    public static string CoinToStringNoMark(long value)
    {
        return Math.Abs(value).ToString("N0", viVN);
    }

    /// <summary>
    /// Splits a bet into chip indexes (into listMoney), largest chips first; a remainder smaller
    /// than the smallest chip still shows as one smallest chip.
    /// </summary>
    public static List<int> ConvertBet2Chip(int bet, int chipType)
    {
        List<int> chips = new List<int>();
        int divisor = chipType == 1 ? 10 : 1;
        long rest = bet;
        for (int i = listMoney.Length - 1; i >= 0 && rest > 0; i--)
        {
            long value = listMoney[i] / divisor;
            while (rest >= value)
            {
                chips.Add(i);
                rest -= value;
            }
        }
        if (rest > 0)
        {
            chips.Add(0);
        }
        return chips;
    }

    public static void GetFBProfilePicture(string fbId, Image target)
    {
        if (string.IsNullOrEmpty(fbId))
        {
            return;
        }
        ZenDownloadHelper.GetImageFromUrl(target, "https://graph.facebook.com/" + fbId + "/picture?type=large");
    }
}
