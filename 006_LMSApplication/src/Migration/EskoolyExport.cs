using System.Text.Json;
using System.Text.Json.Serialization;

namespace LMS.Application.Migration;

/// <summary>
/// Reads the JSON file that the one-time Eskooly export (<c>src/LMS.Tools.Export</c>) writes, and
/// turns it into lines the /Migration page can show for confirmation before anything is committed.
/// This is the import story for schools on Eskooly: they export here, hand the file over, and we
/// carry it in — nobody has to type a class list by hand.
/// </summary>
public sealed class EskoolyExport
{
    public string? ExportedOn { get; set; }
    public string? Source { get; set; }
    public List<EskoolyClass> Classes { get; set; } = [];
    public List<EskoolySubject> Subjects { get; set; } = [];
    public List<EskoolyEmployee> Employees { get; set; } = [];
    public List<EskoolyStudent> Students { get; set; } = [];
    public List<string> Errors { get; set; } = [];

    /// <summary>
    /// Field names match in any letter case, and numbers written as strings are accepted for
    /// numeric properties.
    /// </summary>
    private static readonly JsonSerializerOptions Options = new()
    {
        PropertyNameCaseInsensitive = true,
        NumberHandling = JsonNumberHandling.AllowReadingFromString,
    };

    /// <summary>Parses the exporter's file.</summary>
    public static EskoolyExport Parse(string json) =>
        JsonSerializer.Deserialize<EskoolyExport>(json, Options)
        ?? throw new JsonException("Empty export.");
}

/// <summary>
/// Every field of the export types except Name and Class stays a string as written in the file, so
/// fees, marks and dates need their own parsing later.
/// </summary>
public sealed class EskoolyClass
{
    public string? Id { get; set; }
    public string Name { get; set; } = "";
    public string? Fee { get; set; }
    public string? Teacher { get; set; }
}

public sealed class EskoolySubject
{
    /// <summary>
    /// Subjects and students point at their class by this text value, not by an Id.
    /// </summary>
    public string Class { get; set; } = "";
    public string Name { get; set; } = "";
    public string? Marks { get; set; }
}

public sealed class EskoolyEmployee
{
    public string? Id { get; set; }
    public string Name { get; set; } = "";
    public string? Role { get; set; }
}

public sealed class EskoolyStudent
{
    public string? Id { get; set; }
    public string Name { get; set; } = "";
    public string? Father { get; set; }
    public string Class { get; set; } = "";
    public string? Discount { get; set; }
    public string? Admission { get; set; }
    public string? Dob { get; set; }
    public string? Gender { get; set; }
    public string? Nic { get; set; }
    public string? Religion { get; set; }
    public string? Cast { get; set; }
    public string? Status { get; set; }
    public string? FatherNic { get; set; }
    public string? FatherEdu { get; set; }
    public string? FatherMobile { get; set; }
    public string? FatherOcc { get; set; }
    public string? FatherProf { get; set; }
    public string? FatherIncome { get; set; }
    public string? Mother { get; set; }
    public string? MotherNic { get; set; }
    public string? MotherEdu { get; set; }
    public string? MotherMobile { get; set; }
    public string? MotherOcc { get; set; }
    public string? MotherProf { get; set; }
    public string? MotherIncome { get; set; }
}
