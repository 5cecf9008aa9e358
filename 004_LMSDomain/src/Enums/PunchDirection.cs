/*
 * Direction of a punch: In is 1 and Out is 2; zero is undefined.
 */
namespace LMS.Domain.Enums;

public enum PunchDirection
{
    In = 1,
    Out,
}
