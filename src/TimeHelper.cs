/*
 * Formats a duration in seconds as two-digit minutes, seconds and hundredths.
 */
using UnityEngine;

public class TimeHelper
{
    public TimeHelper() { }

    public static string ToString(float seconds)
    {
        // Rounded to hundredths first, so 59.996 carries over to "01:00:00".
        seconds = Mathf.Round(seconds * 100F) / 100F;
        // For example, 125.5 gives 2 minutes, 5 whole seconds and 50 hundredths, which prints as
        // "02:05:50".
        int minutes = Mathf.FloorToInt(seconds / 60F);
        seconds -= (60 * minutes);
        int wholeSeconds = Mathf.FloorToInt(seconds);
        int hundredths = Mathf.RoundToInt((seconds - wholeSeconds) * 100F);
        return string.Format("{0:D2}:{1:D2}:{2:D2}", minutes, wholeSeconds, hundredths);

    }
}
