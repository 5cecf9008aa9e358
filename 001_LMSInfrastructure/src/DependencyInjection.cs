using LMS.Application.Abstractions;
using LMS.Infrastructure.Persistence;
using LMS.Infrastructure.Services;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;

namespace LMS.Infrastructure;

public static class DependencyInjection
{
    /// <summary>The assembly holding the SQLite migrations; SQL Server's live beside AppDbContext.</summary>
    public const string SqliteMigrationsAssembly = "LMS.Infrastructure.Sqlite";

    /// <summary>
    /// Registers the context (Database:Provider "Sqlite", anything else SQL Server, over
    /// ConnectionStrings:DefaultConnection) and the infrastructure services, including the internal
    /// SchoolContext and LocalFileStorage.
    /// </summary>
    public static IServiceCollection AddInfrastructure(this IServiceCollection services, IConfiguration config, FileStorageOptions storage)
    {
        var cs = config.GetConnectionString("DefaultConnection");
        services.AddDbContext<AppDbContext>(o =>
        {
            if (string.Equals(config["Database:Provider"], "Sqlite", StringComparison.OrdinalIgnoreCase))
                o.UseSqlite(cs, x => x.MigrationsAssembly(SqliteMigrationsAssembly));
            else
                o.UseSqlServer(cs);
        });
        services.AddScoped<IAppDbContext>(sp => sp.GetRequiredService<AppDbContext>());
        services.AddMemoryCache();
        services.AddHttpClient();
        services.AddScoped<ISchoolContext, SchoolContext>();
        services.AddSingleton(storage);
        services.AddSingleton<IFileStorage, LocalFileStorage>();
        services.AddSingleton<ISpreadsheetService, SpreadsheetService>();
        services.AddScoped<DataSnapshotService>();
        services.AddSingleton(config.GetSection("Sms").Get<SmsOptions>() ?? new SmsOptions());
        // One sender per request, so the SMS pages and the broadcaster see the same resolved provider.
        services.AddScoped<ISmsSender, ConfiguredSmsSender>();
        return services;
    }
}
