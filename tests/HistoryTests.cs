using System.Text.Json.Nodes;
using System.Text.RegularExpressions;
using Microsoft.AspNetCore.Mvc.Testing;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.DependencyInjection;
using Sellerix.Authorization.Web.DAL.Models.Core;
using Sellerix.Authorization.Web.DAL.Repository.NpgsqlEF.Core.DBHelpers;
using Xunit;

public class Host : WebApplicationFactory<Program>
{
    public Host() => Environment.SetEnvironmentVariable("ConnectionStrings__Default", "Host=localhost;Database=security_test;Username=postgres;Password=postgres");
}

public class HistoryTests(Host host) : IClassFixture<Host>
{
    readonly IServiceProvider services = host.Services.CreateScope().ServiceProvider;

    NpgsqlEFContext Context => services.GetRequiredService<NpgsqlEFContext>();

    async Task<HttpClient> SignIn()
    {
        var client = host.CreateClient();
        var token = Regex.Match(await client.GetStringAsync("/Identity/Account/Login"), "Token\" type=\"hidden\" value=\"([^\"]+)").Groups[1].Value;
        await client.PostAsync("/Identity/Account/Login", new FormUrlEncodedContent(new Dictionary<string, string>
            { ["Input.Email"] = "admin@example.com", ["Input.Password"] = "Admin#2026", ["__RequestVerificationToken"] = token }));
        return client;
    }

    [Fact]
    public async Task PageLetsInOnlyTheAdministrator()
    {
        var anonymous = await host.CreateClient().GetAsync("/Administration/History");
        Assert.StartsWith("/Identity/Account/Login", anonymous.RequestMessage.RequestUri.AbsolutePath);
        var page = await (await SignIn()).GetStringAsync("/Administration/History");
        Assert.Contains("/Administration/History/List", page);
        Assert.Contains($">{Context.Histories.Count()}:", page);
    }

    [Fact]
    public async Task ListPagesAndSortsTheRecords()
    {
        Context.Histories.ExecuteDelete();
        Context.AddRange(new[] { "/a", "/b", "/c" }.Select(action => new History { ApplicationUserId = Context.Users.First().Id, UrlAction = action, Date = DateTime.UtcNow }));
        Context.SaveChanges();
        var client = await SignIn();
        async Task<string> List(string sort)
        {
            var json = JsonNode.Parse(await client.GetStringAsync("/Administration/History/List?rows=2&page=1" + sort));
            return $"{json["records"]} {json["total"]} {json["rows"][1]["userName"]}" + string.Concat(json["rows"].AsArray().Select(row => $" {row["urlAction"]}"));
        }
        Assert.Equal("3 2 admin@example.com /c /b", await List(""));
        Assert.Equal("3 2 admin@example.com /a /b", await List("&sidx=id&sord=asc"));
    }
}
