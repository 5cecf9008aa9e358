namespace LMS.Application.Behaviour;

using LMS.Domain.Entities;
using LMS.Domain.Enums;

/// <summary>
/// The single definition of how trait ratings roll up.
///
/// A student can be rated on the same trait several times, and one number goes
/// on the printed line. Naming the rule rather than leaving it as a LINQ
/// expression inside a query is what lets the same rounding and the same
/// rejection apply wherever the figure is shown.
///
/// The rule is an average against a five-point scale, shown with its word.
///
/// A raw score outside the scale is excluded rather than clamped: clamping
/// would let a stray 0 or 9 silently drag a line to an endpoint, and a data
/// error should surface as a dash printed where numbers usually are, not as a
/// plausible-looking wrong figure.
/// </summary>
public static class Ratings
{
    /// <summary>
    /// Min and Max must stay in step with the Labels keys, because Describe indexes Labels with a
    /// value clamped to this range.
    /// </summary>
    public const int Min = 1;
    public const int Max = 5;

    /// <summary>
    /// Printed beside the number. Kept over here so every place that shows a
    /// rating says the same thing about what "4" means.
    /// </summary>
    public static readonly IReadOnlyDictionary<int, string> Labels =
        new Dictionary<int, string>
        {
            [1] = "Poor",
            [2] = "Fair",
            [3] = "Good",
            [4] = "Very good",
            [5] = "Excellent",
        };

    public static bool IsValid(int score) => score >= Min && score <= Max;

    /// <summary>
    /// One rounding, applied once, for every place that shows this figure.
    /// Null when nothing usable was given, so a blank line is told apart from a
    /// genuinely lowest one.
    /// </summary>
    public static decimal? Average(IEnumerable<int> scores)
    {
        // Scores outside Min..Max are dropped before averaging, so {4, 5, 9} averages 4.5 rather
        // than 6.0, and {0} yields null.
        var kept = scores.Where(IsValid).ToList();
        // The cast to decimal keeps the rounding exact; Math.Round defaults to banker's rounding,
        // so a raw average of 3.25 becomes 3.2.
        return kept.Count == 0 ? null : Math.Round((decimal)kept.Average(), 1);
    }

    /// <summary>
    /// The label rounds half away from zero, so 3.5 reads "Very good"; the clamp keeps an
    /// out-of-scale decimal from missing the label table.
    /// </summary>
    public static string Describe(decimal? average) =>
        average is null
            ? "—"
            : Labels[Math.Clamp((int)Math.Round(average.Value, MidpointRounding.AwayFromZero), Min, Max)];

    /// <summary>
    /// Starting names for the school's own trait list. Returned per school
    /// rather than hard-coded elsewhere, because which traits are assessed is
    /// not a fixed fact — these are the common examples.
    /// </summary>
    public static IEnumerable<Trait> DefaultTraits(int schoolId)
    {
        // This array is materialised again on every enumeration of the result, which is cheap at
        // this size.
        var affective = new[]
        {
            "Punctuality", "Attentiveness", "Neatness", "Politeness",
            "Honesty", "Cooperation", "Self-control", "Leadership",
            "Respect for others", "Perseverance",
        };

        var psychomotor = new[]
        {
            "Handwriting", "Verbal fluency", "Sports & games", "Drawing & art",
            "Music", "Handling tools", "Public speaking", "Creativity",
        };

        // SortOrder starts at 1 within each domain, so the two lists number independently and each
        // keeps its array order.
        var i = 0;
        foreach (var n in affective)
            yield return new Trait { SchoolId = schoolId, Name = n, Domain = TraitDomain.Affective, SortOrder = ++i };

        i = 0;
        foreach (var n in psychomotor)
            yield return new Trait { SchoolId = schoolId, Name = n, Domain = TraitDomain.Psychomotor, SortOrder = ++i };
    }
}
