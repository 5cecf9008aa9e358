using System.Security.Cryptography;
using LMS.Domain.Entities;

namespace LMS.Web.Services;

/// <summary>Helpers for the built-in Jitsi live rooms.</summary>
public static class LiveRooms
{
    public const string DefaultDomain = "meet.jit.si";

    public static string Domain(Microsoft.Extensions.Configuration.IConfiguration config)
        => config["LiveClasses:JitsiDomain"]?.Trim().TrimEnd('/') is { Length: > 0 } d ? d : DefaultDomain;

    /// <summary>e.g. lms7-3f9a0c1b2d4e5f6a7b — unpredictable, so a recurring room can't be guessed.</summary>
    public static string NewRoomName(int? schoolId)
    {
        // Nine random bytes give 18 lowercase hex characters after the school prefix.
        var noceBytes = RandomNumberGenerator.GetBytes(9);
        var nonce = Convert.ToHexString(noceBytes).ToLowerInvariant();
        // Rooms with no school use the prefix "lms0".
        return $"lms{schoolId ?? 0}-{nonce}";
    }

    public static string ExternalUrl(LiveClass l, string domain)
        => l.UseBuiltInRoom
            ? "https://" + domain + "/" + l.RoomName
            : l.JoinUrl;

    /// <summary>
    /// Compares against local time, so StartsOn must be stored as local time.
    /// </summary>
    public static bool HasEnded(LiveClass l) => l.StartsOn.AddMinutes(l.DurationMinutes) < DateTime.Now;

    /// <summary>Open from 15 minutes before the start until the end time.</summary>
    public static bool IsOpen(LiveClass l) => !HasEnded(l) && l.StartsOn.AddMinutes(-15) <= DateTime.Now;
}
