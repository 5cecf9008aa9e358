/*
 * Declares the Phase4Exams EF Core migration, bound to AppDbContext by attribute, with nullable
 * annotations disabled.
 */
#nullable disable

using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Migrations;
using Microsoft.EntityFrameworkCore.Infrastructure;

namespace LMS.Infrastructure.Persistence.Migrations
{
    [DbContext(typeof(AppDbContext))]
    [Migration("20261105134846_Phase4Exams")]
    public partial class Phase4Exams : Migration
    {
        /// <summary>
        /// EF Core tooling creates migrations by reflection, so this constructor stays public and
        /// parameterless.
        /// </summary>
        public Phase4Exams()
        {
        }
    }
}
