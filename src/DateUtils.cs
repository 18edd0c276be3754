/*
 * Gives local time as milliseconds derived from DateTime ticks, and the time elapsed since an
 * earlier value of that kind.
 */
using UnityEngine;
using System;

public class DateUtils
{
    public static long getTimestampInMillis()
    {
        return DateTime.Now.Ticks / TimeSpan.TicksPerMillisecond;
    }

    public static long getEcart(long timeInMS) {
        return getTimestampInMillis() - timeInMS;
    }
}
