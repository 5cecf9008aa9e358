namespace LMS.Domain.Enums;

public enum InvoiceStatus
{
    /// <summary>
    /// Unpaid, Partial and Paid follow payment progress; the last two close an invoice by other
    /// means.
    /// </summary>
    Unpaid = 1,
    Partial,
    Paid,
    CarriedForward, // closed at year rollover; balance rolled into next year
    Cancelled,      // voided/written off by admin before any payment was received
}
