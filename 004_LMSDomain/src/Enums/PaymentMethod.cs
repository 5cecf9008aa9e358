/*
 * How a payment was made, with values 1 to 4 starting at Cash.
 */
namespace LMS.Domain.Enums;

public enum PaymentMethod
{
    Cash = 1,
    Bank,
    Online,
    Cheque,
}
