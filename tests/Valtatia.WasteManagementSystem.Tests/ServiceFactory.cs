/*
 * Hosts the real program for the HTTP job tests and gives them a signed-in client plus helpers
 * that create records and poll for background results. One ServiceFactory is shared by every test
 * class in the "service" collection. Test parallelisation is off, so all of them work on the same
 * store in turn. The create helpers post a record, then find its Id by listing and matching a
 * unique name, short code or registration.
 */
using System.Net.Http.Headers;
using System.Net.Http.Json;
using System.Text;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Mvc.Testing;
using Microsoft.Extensions.Configuration;
using Valtatia.Api.Common.Extensions;
using Valtatia.WasteManagementSystem.Contracts.v1.Response;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Valtatia.WasteManagementSystem.Tests;

/// <summary>
/// The real Program in the "UnitTesting" environment on the in-memory store, with RFID audits
/// every second so arrivals and departures take seconds.
/// </summary>
public class ServiceFactory : WebApplicationFactory<Program>
{
    protected override void ConfigureWebHost(IWebHostBuilder builder)
    {
        builder.UseEnvironment(HostEnvironmentExtensions.UnitTesting);
        // A grace period of 0 lets a tag's first reading count in the first audit.
        builder.ConfigureAppConfiguration((_, configuration) => configuration.AddInMemoryCollection(new Dictionary<string, string?>
        {
            ["UseInMemoryDatabase"] = "true",
            ["AgingListSettings:InitialGracePeriodSeconds"] = "0",
            ["AgingListSettings:CheckFrequencySeconds"] = "1",
        }));
    }

    /// <summary>
    /// A failed login throws from EnsureSuccessStatusCode, so a test using this helper cannot carry
    /// on unsigned.
    /// </summary>
    public async Task<HttpClient> LoginAsync(string username = "ValtatiaAdmin", string password = "password")
    {
        var client = CreateClient();
        var response = await client.PostAsJsonAsync("/api/v1/auth/login", new { Username = username, Password = password });
        response.EnsureSuccessStatusCode();
        var login = await response.Content.ReadFromJsonAsync<LoginResponse>();
        // Every later request on this client sends the token as a bearer header.
        client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", login!.Token);
        return client;
    }
}

[CollectionDefinition("service")]
public class ServiceCollection : ICollectionFixture<ServiceFactory>;

public static class HttpClientExtensions
{
    /// <summary>
    /// Sends the patch text with the JSON Patch media type instead of plain JSON.
    /// </summary>
    public static Task<HttpResponseMessage> PatchAsync(this HttpClient client, string url, string patch) =>
        client.PatchAsync(url, new StringContent(patch, Encoding.UTF8, "application/json-patch+json"));

    /// <summary>
    /// Throws on any non-success status, so tests that expect an error use HttpClient's own
    /// GetAsync instead.
    /// </summary>
    public static async Task<T> GetAsync<T>(this HttpClient client, string url)
    {
        var response = await client.GetAsync(url);
        response.EnsureSuccessStatusCode();
        return (await response.Content.ReadFromJsonAsync<T>())!;
    }

    public static async Task PostOkAsync(this HttpClient client, string url, object body)
    {
        var response = await client.PostAsJsonAsync(url, body);
        // On failure, the message carries the URL, the status code and the response body.
        Assert.True(response.IsSuccessStatusCode, $"{url}: {(int)response.StatusCode} {await response.Content.ReadAsStringAsync()}");
    }

    public static async Task<int> CreateTenantAsync(this HttpClient client, string name, bool billable = true)
    {
        await client.PostOkAsync("/api/v1/tenants", new { Name = name, ShortName = name, Billable = billable });
        // Single fails if two tenants share the name, so each test picks its own.
        return (await client.GetAsync<GetTenantsResponse>("/api/v1/tenants")).Tenants.Single(t => t.Name == name).Id;
    }

    public static async Task<int> CreateBinAsync(this HttpClient client, string rfid, string shortCode)
    {
        // Each bin gets a fresh colour named after its short code, so short codes must be unique
        // too.
        await client.PostOkAsync("/api/v1/bin-colours", new { Name = "Colour " + shortCode, UIBackground = "#000", UIForeground = "#fff" });
        var colour = (await client.GetAsync<GetBinColoursResponse>("/api/v1/bin-colours")).BinColours.Single(c => c.Name == "Colour " + shortCode);
        await client.PostOkAsync("/api/v1/waste-bins", new { BinColourId = colour.Id, Rfid = rfid, ShortCode = shortCode });
        return (await client.GetAsync<GetWasteBinsResponse>("/api/v1/waste-bins")).WasteBins.Single(b => b.ShortCode == shortCode).Id;
    }

    public static async Task<int> CreateForkliftAsync(this HttpClient client, string rfid, string registration, int tenantId)
    {
        await client.PostOkAsync("/api/v1/forklifts", new { Rfid = rfid, Registration = registration, TenantId = tenantId });
        return (await client.GetAsync<GetForkliftsResponse>("/api/v1/forklifts")).Forklifts.Single(f => f.Registration == registration).Id;
    }

    /// <summary>
    /// Polls until the condition holds or the time is up.
    /// </summary>
    public static async Task<bool> EventuallyAsync(Func<Task<bool>> condition, int seconds = 20)
    {
        // Checks every 250 ms for up to 20 seconds by default. An exception from the condition is
        // not caught and ends the wait.
        var until = DateTime.UtcNow.AddSeconds(seconds);
        while (DateTime.UtcNow < until)
        {
            if (await condition()) return true;
            await Task.Delay(250);
        }
        // Returns false on timeout rather than throwing, so callers assert on the result.
        return false;
    }
}
