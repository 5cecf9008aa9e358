/*
 * Pairs a text description with a decimal amount as an immutable record.
 */
namespace LMS.Application.Fees;

public sealed record FeeLine(string Description, decimal Amount);
