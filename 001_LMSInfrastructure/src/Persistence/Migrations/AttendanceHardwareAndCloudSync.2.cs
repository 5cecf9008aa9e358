using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;

#nullable disable

namespace LMS.Infrastructure.Persistence.Migrations
{
    /// <inheritdoc />
    [DbContext(typeof(AppDbContext))]
    [Migration("20261106113905_AttendanceHardwareAndCloudSync")]
    public partial class AttendanceHardwareAndCloudSync : Migration
    {
    }
}
