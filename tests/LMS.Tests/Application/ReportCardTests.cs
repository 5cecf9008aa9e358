/*
 * Tests for report-card helpers: rating averages and their wording on a one-to-five scale, the
 * default trait list seeded for a school, and attendance summaries that count statuses, give a
 * percentage and add together.
 */
using LMS.Application.Attendance;
using LMS.Application.Behaviour;
using LMS.Domain.Enums;
using Xunit;

namespace LMS.Tests.Application;

public class ReportCardTests
{
    [Fact]
    public void Average_drops_out_of_scale_scores_and_rounds_to_one_place()
    {
        // 9 is outside the scale and dropped, leaving 4 and 5 with an average of 4.5.
        Assert.Equal(4.5m, Ratings.Average([4, 5, 9]));
        Assert.Equal(3.2m, Ratings.Average([3, 3, 3, 4]));     // 3.25, banker's rounding
        Assert.Equal(3.7m, Ratings.Average([4, 4, 3]));        // 3.666...
        // When every score is out of range there is nothing to average, so the result is null, as
        // for an empty list.
        Assert.Null(Ratings.Average([0, 6]));
        Assert.Null(Ratings.Average([]));
    }

    [Fact]
    public void Describe_rounds_half_up_and_clamps_to_the_scale()
    {
        Assert.Equal("—", Ratings.Describe(null));
        // 3.5 rounds up to 4 (Very good), while 3.49 rounds down to 3.
        Assert.Equal("Very good", Ratings.Describe(3.5m));
        Assert.Equal("Good", Ratings.Describe(3.49m));
        // 0.2 would round to 0 but is clamped up to 1, and 7 is clamped down to 5.
        Assert.Equal("Poor", Ratings.Describe(0.2m));
        Assert.Equal("Excellent", Ratings.Describe(7m));
    }

    [Fact]
    public void Default_traits_number_each_domain_from_one()
    {
        var traits = Ratings.DefaultTraits(6).ToList();

        Assert.All(traits, t => Assert.Equal(6, t.SchoolId));
        foreach (var domain in new[] { TraitDomain.Affective, TraitDomain.Psychomotor })
        {
            var orders = traits.Where(t => t.Domain == domain).Select(t => t.SortOrder).ToList();
            // Within each domain the sort orders run 1, 2, 3 and so on with no gaps.
            Assert.Equal(Enumerable.Range(1, orders.Count), orders);
        }
        // Trait names are unique across both domains.
        Assert.Equal(traits.Count, traits.Select(t => t.Name).Distinct().Count());
    }

    [Fact]
    public void Attendance_counts_the_four_statuses_and_late_counts_as_attended()
    {
        // HalfDay and NotMarked are not among the four counted statuses, so only six of the eight
        // values count.
        var s = AttendanceSummary.Of([AttendanceStatus.Present, AttendanceStatus.Present, AttendanceStatus.Present,
            AttendanceStatus.Late, AttendanceStatus.Absent, AttendanceStatus.Leave,
            AttendanceStatus.HalfDay, AttendanceStatus.NotMarked]);

        // The fields are Present, Late, Absent and Leave in that order; Attended is Present plus
        // Late.
        Assert.Equal(new AttendanceSummary(3, 1, 1, 1), s);
        Assert.Equal(6, s.Total);
        Assert.Equal(4, s.Attended);
        // 4 of 6 is 66.666..., rounded to one place; with no absence, 4 of 5 gives 80.0.
        Assert.Equal(66.7m, s.PresentPercent);
        Assert.Equal(80.0m, new AttendanceSummary(3, 1, 0, 1).PresentPercent);
    }

    [Fact]
    public void Attendance_of_nothing_is_empty_at_zero_percent_and_summaries_add()
    {
        // An empty input equals Empty, whose percentage is 0 even though its total is zero.
        Assert.Equal(AttendanceSummary.Empty, AttendanceSummary.Of([]));
        Assert.Equal(0m, AttendanceSummary.Empty.PresentPercent);

        // Adding summaries adds each field, and adding Empty changes nothing.
        var sum = new AttendanceSummary(1, 2, 3, 4) + new AttendanceSummary(10, 20, 30, 40);
        Assert.Equal(new AttendanceSummary(11, 22, 33, 44), sum);
        Assert.Equal(sum, sum + AttendanceSummary.Empty);
    }
}
