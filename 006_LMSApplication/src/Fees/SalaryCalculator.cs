namespace LMS.Application.Fees;

/// <summary>One month of an employee's pay.</summary>
public static class SalaryCalculator
{
    /// <summary>
    /// Net pay: the basic the employee was engaged on, plus any bonus for the
    /// month, less what is deducted. A payslip never shows below zero.
    /// </summary>
    public static decimal Net(decimal basic, decimal bonus, decimal deduction)
    {
        // Every negative input reports the basic parameter name, even when bonus or deduction
        // caused the failure.
        if (basic < 0 || bonus < 0 || deduction < 0)
            throw new ArgumentOutOfRangeException(nameof(basic), "Amounts cannot be negative.");

        // Example: basic 500, bonus 50, deduction 600 gives 0, not -50.
        return Math.Max(0m, basic + bonus - deduction);
    }
}
