#nullable disable

using LMS.Infrastructure.Persistence;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;

namespace LMS.Infrastructure.Sqlite.Migrations
{
    /// <inheritdoc />
    [DbContext(typeof(AppDbContext))]
    [Migration("20261106113920_AttendanceHardwareAndCloudSync")]
    public partial class AttendanceHardwareAndCloudSync : Migration
    {
    }
}
