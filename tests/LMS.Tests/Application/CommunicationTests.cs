/*
 * Checks phone normalization into a "+" international form and the brace-token template renderer,
 * both called as static helpers on inline data.
 */
using LMS.Application.Communication;
using Xunit;

namespace LMS.Tests.Application;

public class CommunicationTests
{
    /// <summary>
    /// With no code given, the country code is 92. A trunk 0 is swapped for it, a bare local number
    /// gets it added, and a leading "00" counts as "+". A result longer than 15 digits, or too
    /// short even with the code, gives null.
    /// </summary>
    [Theory]
    [InlineData("03001234567", "+923001234567")]        // trunk 0 replaced by the country code
    [InlineData("300 1234567", "+923001234567")]        // country code added
    [InlineData("00923001234567", "+923001234567")]     // 00 international prefix
    [InlineData("92-300-1234567", "+923001234567")]     // already carries the code
    [InlineData(" +44 7911 123456", "+447911123456")]   // explicit international kept as entered
    [InlineData("12345", null)]                         // too short even with the code
    [InlineData("+1234567890123456", null)]             // longer than E.164's 15 digits
    [InlineData(null, null)]
    public void Normalize_phone_numbers(string? raw, string? expected) =>
        Assert.Equal(expected, PhoneNumbers.Normalize(raw));

    [Fact]
    public void Normalize_uses_the_given_country_code()
    {
        Assert.Equal("+447911123456", PhoneNumbers.Normalize("07911 123456", "44"));
    }

    [Fact]
    public void Render_fills_tokens_ignoring_case_and_leaves_unknown_ones_visible()
    {
        // A null value renders as empty, as "[]" shows. Unknown tokens and the unclosed "{name "
        // stay as written.
        var values = new Dictionary<string, string> { ["Name"] = "Ali", ["Amount"] = "1,500", ["Blank"] = null! };

        Assert.Equal("Dear Ali, pay 1,500 by {Due}. [] {Reg_No} {name ",
            TemplateRenderer.Render("Dear {name}, pay {AMOUNT} by {Due}. [{Blank}] {Reg_No} {name ", values));
        Assert.Equal("", TemplateRenderer.Render(null!, values));
    }

    [Fact]
    public void Placeholders_lists_each_token_once()
    {
        // Names match ignoring case, so {NAME} repeats {Name}; {Reg_No} and {9} are not listed.
        Assert.Equal(["Name", "Class"], TemplateRenderer.Placeholders("{Name} of {Class}, {NAME} {Reg_No} {9}"));
        Assert.Empty(TemplateRenderer.Placeholders(null!));
    }
}
