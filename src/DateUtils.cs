/*
 * Converts DateTime values to whole seconds since the Unix epoch; TimeStampNow passes UTC.
 */
using System;

public static class DateUtils
{
    public static long DateTimeToTimeStamp(DateTime input)
    {
        // The cast truncates fractional seconds toward zero.
        return (long)(input.Subtract(new DateTime(1970, 1, 1))).TotalSeconds;
    }

    public static long TimeStampNow()
    {
        return DateTimeToTimeStamp(DateTime.UtcNow);
    }
}
