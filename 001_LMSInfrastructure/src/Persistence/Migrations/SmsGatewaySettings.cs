using Microsoft.EntityFrameworkCore.Migrations;

#nullable disable

namespace LMS.Infrastructure.Persistence.Migrations
{
    public partial class SmsGatewaySettings : Migration
    {
    }
}
