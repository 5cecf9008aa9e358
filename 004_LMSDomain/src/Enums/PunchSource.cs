namespace LMS.Domain.Enums;

public enum PunchSource
{
    /// <summary>
    /// Numbered 1 to 3 by position; append rather than insert.
    /// </summary>
    Kiosk = 1,   // manual entry / barcode scan at the kiosk page
    Device,      // biometric machine via the push API
    Import,      // CSV import
}
