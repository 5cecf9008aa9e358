/*
 * Question difficulty levels numbered 1 to 3, from Easy to Hard.
 */
namespace LMS.Domain.Enums;

public enum Difficulty
{
    Easy = 1,
    Medium,
    Hard,
}
