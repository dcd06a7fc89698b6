using System;

public static class DateUtils
{
    public static long DateTimeToTimeStamp(DateTime input)
    {
        var timeStap = (long)(input.Subtract(new DateTime(1970, 1, 1))).TotalSeconds;

        return timeStap;
    }

    public static long TimeStampNow()
    {
        return DateTimeToTimeStamp(DateTime.UtcNow);
    }
}
