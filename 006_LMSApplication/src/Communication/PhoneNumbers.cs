namespace LMS.Application.Communication;

/// <summary>
/// Normalises what people actually keep in guardian_mobile into one international
/// format: 03001234567 → +923001234567, "300 1234567" → +923001234567,
/// 00923001234567 → +923001234567. Returns null when nothing usable is there.
/// </summary>
public static class PhoneNumbers
{
    public static string? Normalize(string? raw, string countryCode = "92")
    {
        if (string.IsNullOrWhiteSpace(raw)) return null;

        // Every non-digit is dropped, so letters or extensions merge into the number.
        var digits = new string(raw.Where(char.IsDigit).ToArray());
        // An explicit international (+…) number is taken as it was entered — only
        // separators are stripped — so +44 7911 123456 stays +447911123456 rather
        // than being mangled by the default country code.
        if (raw.TrimStart().StartsWith('+'))
            return digits.Length is >= 8 and <= 15 ? "+" + digits : null;

        // Only one rule applies: 00 means already international, a single leading 0 is a trunk
        // prefix, and a number lacking the country code gets it. A national number that happens to
        // start with the code digits is left as is.
        if (digits.StartsWith("00")) digits = digits[2..];
        else if (digits.StartsWith('0')) digits = countryCode + digits[1..];
        else if (!digits.StartsWith(countryCode)) digits = countryCode + digits;

        // E.164 caps at 15 digits; anything shorter than 8 isn't a valid number.
        return digits.Length is >= 8 and <= 15 ? "+" + digits : null;
    }
}
