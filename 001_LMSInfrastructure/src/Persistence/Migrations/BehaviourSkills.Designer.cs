#pragma warning disable 219, 612, 618
#nullable enable

using LMS.Infrastructure.Persistence;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;
using Microsoft.EntityFrameworkCore.Storage.ValueConversion;
using Microsoft.Extensions.DependencyInjection;

namespace LMS.Infrastructure.Persistence.Migrations
{
    public partial class BehaviourSkills : Migration
    {
    }
}
