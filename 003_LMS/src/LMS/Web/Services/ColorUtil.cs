/*
 * Converts a "#rrggbb" string to whole-number hue, saturation and lightness with the standard
 * RGB-to-HSL formulas, returning the caller's fallback for any input that is not '#' plus six hex
 * pairs.
 */
using System.Globalization;

namespace LMS.Web.Services;

/// <summary>Small colour helpers.</summary>
public static class ColorUtil
{
    /// <summary>
    /// Convert a "#rrggbb" hex colour to hue (degrees), saturation and lightness (percent).
    /// Falls back to the supplied value when the input is not a valid hex colour.
    /// </summary>
    public static (int H, int S, int L) HexToHsl(string? hex, (int H, int S, int L) fallback)
    {
        if (string.IsNullOrWhiteSpace(hex) || hex.Length != 7 || hex[0] != '#')
        {
            return fallback;
        }

        if (!int.TryParse(hex.Substring(1, 2), NumberStyles.HexNumber, CultureInfo.InvariantCulture, out var r)
            || !int.TryParse(hex.Substring(3, 2), NumberStyles.HexNumber, CultureInfo.InvariantCulture, out var g)
            || !int.TryParse(hex.Substring(5, 2), NumberStyles.HexNumber, CultureInfo.InvariantCulture, out var b))
        {
            return fallback;
        }

        var rf = r / 255d;
        var gf = g / 255d;
        var bf = b / 255d;

        var max = Math.Max(rf, Math.Max(gf, bf));
        var min = Math.Min(rf, Math.Min(gf, bf));

        double h = 0, s = 0;
        // Worked example "#ff0000": max 1, min 0, so l = 0.5, delta 1, s = 1/(1+0) = 1, h = 0,
        // giving (0, 100, 50).
        var l = (max + min) / 2d;
        var delta = max - min;

        // Greys have delta 0 and keep hue and saturation at 0.
        if (delta > 0)
        {
            s = l > 0.5 ? delta / (2 - max - min) : delta / (max + min);

            if (max == rf)
            {
                // Adding 6 when green is below blue wraps a negative hue into 300–360; e.g.
                // "#ff00ff" gives (0−1)/1+6 = 5, times 60 = 300.
                h = ((gf - bf) / delta) + (gf < bf ? 6 : 0);
            }
            else if (max == gf)
            {
                h = ((bf - rf) / delta) + 2;
            }
            else
            {
                h = ((rf - gf) / delta) + 4;
            }

            h *= 60;
        }

        return ((int)Math.Round(h), (int)Math.Round(s * 100), (int)Math.Round(l * 100));
    }
}
