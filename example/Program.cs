/*
 * Builds a web host that keeps Identity users, roles and History rows in PostgreSQL through
 * NpgsqlEFContext, and registers the history repository, LogChanged and the storage helper. On a
 * first run it creates the schema and an Administrator account from configuration, then maps area
 * routes and Razor Pages.
 */
using Microsoft.AspNetCore.Identity;
using Microsoft.EntityFrameworkCore;
using Sellerix.Authorization.Web.DAL.Models.Core;
using Sellerix.Authorization.Web.DAL.Repository.Core;
using Sellerix.Authorization.Web.DAL.Repository.NpgsqlEF.Core.DBHelpers;
using Sellerix.Authorization.Web.Rcl.Helpers;
using Sellerix.Storage.Web.JqGrid.Rcl.Helpers;

var builder = WebApplication.CreateBuilder(args);
builder.Services.AddDbContext<NpgsqlEFContext>(o => o.UseNpgsql(builder.Configuration.GetConnectionString("Default")));
builder.Services.AddDefaultIdentity<ApplicationUser>().AddRoles<IdentityRole>().AddEntityFrameworkStores<NpgsqlEFContext>();
builder.Services.AddScoped<IHistoryRepository, HistoryRepository>().AddScoped<LogChanged>()
    .AddSingleton<IStorageInstanceHelper, StorageInstanceHelper>();
var app = builder.Build();

using (var scope = app.Services.CreateScope())
{
    var services = scope.ServiceProvider;
    // EnsureCreated returns true only when it has just created the database, so the role and admin
    // are seeded once; an existing database is left as it is and gets no admin.
    if (services.GetRequiredService<NpgsqlEFContext>().Database.EnsureCreated())
    {
        await services.GetRequiredService<RoleManager<IdentityRole>>().CreateAsync(new IdentityRole("Administrator"));
        var users = services.GetRequiredService<UserManager<ApplicationUser>>();
        var admin = new ApplicationUser { UserName = app.Configuration["Admin:Email"] };
        await users.CreateAsync(admin, app.Configuration["Admin:Password"]);
        await users.AddToRoleAsync(admin, "Administrator");
    }
}

// Routes need an area segment that names an existing area; there is no default route without one.
app.MapControllerRoute("areas", "{area:exists}/{controller}/{action=Index}");
app.MapRazorPages();
app.Run();
