/*
 * Converts between screen Y positions and ruler readings, and formats lengths as metric or
 * feet-and-inches text. ScreenToRulerY subtracts posY. ReadScreenY then divides by Distance, while
 * CmToScreen multiplies by Distance and adds posY, so the two undo each other.
 */
using UnityEngine;

public class RulerHelper {
    public const float FT_IN_CM = 30.480001f;
    public const float INCH_IN_CM = 2.5400002f;
    public const float FOOT_IN_CM = 30.480003f;

    public float posY;
    public float windowHeight = 1080.0f;
    public float length = 200.0f;
    public float cm = 40.0f; // 40 cm
    public bool isImperial;

    /// <summary>
    /// Scale between ruler units and screen units: cm as is, or cm times 2.54 when isImperial is
    /// set.
    /// </summary>
    public float Distance {
        get {
            return isImperial ? cm * INCH_IN_CM : cm;
        }
    }

    public float ScreenToRulerY(float y) {
        return y - posY;
    }

    public float ReadScreenY(float y) {
        return ScreenToRulerY(y) / Distance;
    }

    public float CmToScreen(float value) {
        return posY + value * Distance;
    }

    public static string ToMetric(float value) {
        return ToMetric(value, false);
    }

    public static string ToMetric(float value, bool accurate) {
        return accurate ? string.Format("{0:0.00} cm", value) : Mathf.RoundToInt(value) + " cm";
    }

    public static string ToImperial(float value) {
        return ToImperial(value, false);
    }

    /// <summary>
    /// Example: 100 gives 39.37 inches, feet = floor(39 / 12) = 3, rest 3.37, so "3' 3\"". With
    /// accurate set, or for values up to one inch, a value of 2 gives "0.79\"".
    /// </summary>
    public static string ToImperial(float value, bool accurate) {
        float inches = value / INCH_IN_CM;
        int feet = Mathf.FloorToInt(Mathf.Floor(inches) / 12.0f);
        float inchesInRest = inches - feet * 12;
        if (!accurate && value > INCH_IN_CM) {
            if (feet > 0) {
                return string.Format("{0}' {1}\"",
                    feet, Mathf.FloorToInt(inchesInRest));
            } else {
                return string.Format("{0}\"",
                    Mathf.FloorToInt(inchesInRest));
            }
        } else {
            return string.Format("{0:0.00}\"", inches);
        }
    }
}
