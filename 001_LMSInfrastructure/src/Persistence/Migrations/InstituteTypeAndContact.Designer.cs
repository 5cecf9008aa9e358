#pragma warning disable
using LMS.Infrastructure.Persistence;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;
using Microsoft.EntityFrameworkCore.Storage.ValueConversion;

#nullable disable

namespace LMS.Infrastructure.Persistence.Migrations
{
    [DbContext(typeof(AppDbContext))]
    [Migration("20261109130528_InstituteTypeAndContact")]
    public partial class InstituteTypeAndContact : Migration
    {
        public InstituteTypeAndContact()
        {
        }
    }
}
