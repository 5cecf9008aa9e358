/*
 * Navigation bar colour scheme, with Light as 1 and Dark as 2.
 */
namespace LMS.Domain.Enums;

public enum NavbarTheme
{
    Light = 1,
    Dark,
}
