namespace LMS.Application.Exams;

/// <summary>Where a student stands against the rest of their class.</summary>
public sealed record ClassComparison(int? Position, int ClassSize, decimal Average,
    decimal Max, decimal Min);
