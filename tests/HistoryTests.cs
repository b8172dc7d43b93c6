/*
 * Integration tests that boot the example host against a local PostgreSQL database. They sign in
 * as the seeded admin through the login form and check the history page, paging and sorting of its
 * list, and LogChanged and GetTracked formatting. They share one Host fixture.
 */
using System.Text.Json.Nodes;
using System.Text.RegularExpressions;
using Microsoft.AspNetCore.Mvc.Testing;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.DependencyInjection;
using Sellerix.Authorization.Web.DAL.Models.Core;
using Sellerix.Authorization.Web.DAL.Repository.NpgsqlEF.Core.DBHelpers;
using Sellerix.Authorization.Web.Rcl.Helpers;
using Xunit;

public class Host : WebApplicationFactory<Program>
{
    /// <summary>
    /// ConnectionStrings__Default maps to ConnectionStrings:Default in configuration, and it is set
    /// before the factory builds the host, so Program reads this database.
    /// </summary>
    public Host() => Environment.SetEnvironmentVariable("ConnectionStrings__Default", "Host=localhost;Database=security_test;Username=postgres;Password=postgres");
}

public class HistoryTests(Host host) : IClassFixture<Host>
{
    /// <summary>
    /// Each test instance gets its own scope, so Context always returns the same context within a
    /// test.
    /// </summary>
    readonly IServiceProvider services = host.Services.CreateScope().ServiceProvider;

    NpgsqlEFContext Context => services.GetRequiredService<NpgsqlEFContext>();

    async Task<HttpClient> SignIn()
    {
        var client = host.CreateClient();
        // Scrapes the antiforgery token from the login form's hidden input, since the login post
        // is rejected without it.
        var token = Regex.Match(await client.GetStringAsync("/Identity/Account/Login"), "Token\" type=\"hidden\" value=\"([^\"]+)").Groups[1].Value;
        // These credentials must match the Admin:Email and Admin:Password values used when the
        // admin was seeded.
        await client.PostAsync("/Identity/Account/Login", new FormUrlEncodedContent(new Dictionary<string, string>
            { ["Input.Email"] = "admin@example.com", ["Input.Password"] = "Admin#2026", ["__RequestVerificationToken"] = token }));
        return client;
    }

    [Fact]
    public async Task PageLetsInOnlyTheAdministrator()
    {
        var anonymous = await host.CreateClient().GetAsync("/Administration/History");
        // The client follows redirects, so the final URI shows that the anonymous request was sent
        // to the login page.
        Assert.StartsWith("/Identity/Account/Login", anonymous.RequestMessage.RequestUri.AbsolutePath);
        var page = await (await SignIn()).GetStringAsync("/Administration/History");
        Assert.Contains("/Administration/History/List", page);
        Assert.Contains($">{Context.Histories.Count()}:", page);
    }

    [Fact]
    public async Task ListPagesAndSortsTheRecords()
    {
        // Removes all rows first so the record and page counts are exact.
        Context.Histories.ExecuteDelete();
        Context.AddRange(new[] { "/a", "/b", "/c" }.Select(action => new History { ApplicationUserId = Context.Users.First().Id, UrlAction = action, Date = DateTime.UtcNow }));
        Context.SaveChanges();
        var client = await SignIn();
        async Task<string> List(string sort)
        {
            // rows=2 binds to RowsPerPage through its FromQuery name.
            var json = JsonNode.Parse(await client.GetStringAsync("/Administration/History/List?rows=2&page=1" + sort));
            return $"{json["records"]} {json["total"]} {json["rows"][1]["userName"]}" + string.Concat(json["rows"].AsArray().Select(row => $" {row["urlAction"]}"));
        }
        // Three records at two per page give (3+2-1)/2 = 2 pages. The expected /c /b shows that
        // the default order puts the newest first.
        Assert.Equal("3 2 admin@example.com /c /b", await List(""));
        Assert.Equal("3 2 admin@example.com /a /b", await List("&sidx=id&sord=asc"));
    }

    [Fact]
    public void LogChangedWritesOneRecordForTheQueuedSaves()
    {
        var logChanged = services.GetRequiredService<LogChanged>();
        var history = new History { UrlAction = "/a", Changes = "x" };
        Context.Add(history);
        Context.SaveChanges();
        history.UrlAction = "/b";
        // Changes are gathered before each save; the first insert was saved without this call, so
        // it is not logged.
        logChanged.ContextBeforeSave(Context);
        Context.SaveChanges();
        history.Changes = "y";
        logChanged.ContextBeforeSave(Context);
        Context.SaveChanges();
        var userId = Context.Users.First().Id;
        // Writes one History row that joins both gathered saves, each as "Property: old => new"
        // followed by a blank line.
        logChanged.ContextAfterSave("/save", userId);
        var record = Context.Histories.OrderBy(x => x.Id).Last();
        Assert.Equal((userId, "/save", "UrlAction: /a => /b\r\n\nChanges: x => y\r\n\n"), (record.ApplicationUserId, record.UrlAction, record.Changes));
    }

    [Fact]
    public void GetTrackedListsModifiedThenDeletedThenAdded()
    {
        var modified = new History { Id = 1, UrlAction = "/a", ApplicationUserId = "u" };
        Context.Attach(modified);
        modified.UrlAction = "/b";
        modified.ApplicationUserId = null;
        modified.Changes = "x";
        Context.Add(new History { UrlAction = "/c" });
        // Removing a detached entity attaches it as Deleted.
        Context.Remove(new History { Id = 2 });
        // Modified entries list only their changed properties in name order, with null shown as
        // empty. Deleted and added entries list every property with its value, and the added row
        // shows EF's temporary negative key.
        Assert.Matches(@"^ApplicationUserId: u => \r\nChanges:  => x\r\nUrlAction: /a => /b\r\n\nId: 2 \r\n(.+\r\n){4}\nId: -\d+ \r\n(.+\r\n){3}UrlAction: /c \r\n\n$", Context.GetTracked());
    }
}
