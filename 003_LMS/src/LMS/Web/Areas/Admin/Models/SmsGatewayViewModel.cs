/*
 * Settings form for an SMS gateway plus a test send: the provider name, optional credentials and
 * endpoint, a test number, and the send result.
 */
using System.ComponentModel.DataAnnotations;
using LMS.Application.Abstractions;

namespace LMS.Web.Areas.Admin.Models;

public sealed class SmsGatewayInput
{
    /// <summary>
    /// Plain string defaulting to "Log"; the type does not limit it to known providers.
    /// </summary>
    public string Provider { get; set; } = "Log";

    [StringLength(200)] public string? ApiKey { get; set; }

    [StringLength(200)] public string? DeviceId { get; set; }

    [StringLength(200)] public string? Username { get; set; }

    /// <summary>
    /// Every credential field is optional and only length-capped.
    /// </summary>
    [StringLength(200)] public string? Password { get; set; }

    [StringLength(500)] public string? Url { get; set; }

    [StringLength(50)] public string? From { get; set; }
}

public sealed class SmsGatewayViewModel
{
    public SmsGatewayInput Input { get; set; } = new();
    public string? TestNumber { get; set; }
    public SmsSendResult? TestResult { get; set; }
}
