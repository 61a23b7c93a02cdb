/*
 * Exercises sign-in, user accounts, passwords and permission checks through the running service.
 * The administrator creates users with numbered permissions. Those users are then read back,
 * changed and deactivated, and they sign in as themselves to show what each token may do.
 */
using System.Net;
using System.Net.Http.Json;
using System.Text.Json;
using Valtatia.WasteManagementSystem.Contracts.v1.Response;

namespace Valtatia.WasteManagementSystem.Tests;

[Collection("service")]
public class UserJobTests(ServiceFactory factory)
{
    [Fact]
    public async Task Login_GivesTokenThatMustBeChanged_AndRefusesWrongPasswordOrUnknownUser()
    {
        var client = factory.CreateClient();

        var response = await client.PostAsJsonAsync("/api/v1/auth/login", new { Username = "ValtatiaAdmin", Password = "password" });
        var login = await response.Content.ReadFromJsonAsync<LoginResponse>();
        Assert.Equal("ValtatiaAdmin", login!.Username);
        Assert.False(string.IsNullOrEmpty(login.Token));
        // The administrator's login is flagged as needing a password change.
        Assert.True(login.MustChangePassword);

        Assert.Equal(HttpStatusCode.Unauthorized, (await client.PostAsJsonAsync("/api/v1/auth/login", new { Username = "ValtatiaAdmin", Password = "wrong" })).StatusCode);
        // A wrong password and an unknown user both get 401, with no difference between them in
        // status.
        Assert.Equal(HttpStatusCode.Unauthorized, (await client.PostAsJsonAsync("/api/v1/auth/login", new { Username = "nobody", Password = "password" })).StatusCode);
    }

    [Fact]
    public async Task Users_AreCreatedListedReadUpdatedAndDeactivated()
    {
        var admin = await factory.LoginAsync();
        await admin.PostOkAsync("/api/v1/application-users", new { Username = "clerk", Password = "pw", Permissions = new[] { new { PermissionId = 9 } } });
        var clerk = (await admin.GetAsync<GetApplicationUsersResponse>("/api/v1/application-users")).ApplicationUsers.Single(u => u.Username == "clerk");
        // Permission Id 9 comes back labelled CanEditWasteItems.
        Assert.Equal(["CanEditWasteItems"], clerk.Permissions.Select(p => p.Label));
        // The response is kept so that both the typed view and the raw JSON can be checked.
        var single = await admin.GetAsync($"/api/v1/application-users/{clerk.Id}");
        var read = await single.Content.ReadFromJsonAsync<GetApplicationUserResponse>();
        Assert.True(read!.Active);
        Assert.Equal(["CanEditWasteItems"], read.Permissions.Select(p => p.Label));
        // Checking the raw text catches the string in any field, including fields the response
        // type does not map.
        Assert.DoesNotContain("AQAAAA", await single.Content.ReadAsStringAsync());

        // A username differing only by case is taken.
        Assert.Equal(HttpStatusCode.BadRequest, (await admin.PostAsJsonAsync("/api/v1/application-users", new { Username = "CLERK", Password = "pw" })).StatusCode);

        var put = await admin.PutAsJsonAsync($"/api/v1/application-users/{clerk.Id}", new { Username = "clerk", Permissions = new[] { new { PermissionId = 8 } }, Active = true });
        Assert.Equal(HttpStatusCode.OK, put.StatusCode);
        // After the PUT gives the clerk permission 8, the clerk is listed among forklift
        // operators, and the administrator is not.
        var operators = await admin.GetAsync<GetForkliftOperatorsResponse>("/api/v1/forklift-operators");
        Assert.Contains(operators.ForkliftOperators, o => o.Username == "clerk");
        Assert.DoesNotContain(operators.ForkliftOperators, o => o.Username == "ValtatiaAdmin");

        // Delete answers 200 and deactivates the user rather than removing it.
        Assert.Equal(HttpStatusCode.OK, (await admin.DeleteAsync($"/api/v1/application-users/{clerk.Id}")).StatusCode);
        Assert.False((await admin.GetAsync<GetApplicationUserResponse>($"/api/v1/application-users/{clerk.Id}")).Active);
        // A deactivated user can no longer sign in, even with the right password.
        Assert.Equal(HttpStatusCode.Unauthorized, (await factory.CreateClient().PostAsJsonAsync("/api/v1/auth/login", new { Username = "clerk", Password = "pw" })).StatusCode);
        Assert.Equal(HttpStatusCode.NotFound, (await admin.GetAsync("/api/v1/application-users/9999")).StatusCode);
    }

    [Fact]
    public async Task Passwords_AreResetByAnAdministratorAndChangedByTheirOwner()
    {
        var admin = await factory.LoginAsync();
        await admin.PostOkAsync("/api/v1/application-users", new { Username = "driver", Password = "first" });
        var id = (await admin.GetAsync<GetApplicationUsersResponse>("/api/v1/application-users")).ApplicationUsers.Single(u => u.Username == "driver").Id;

        // The reset answers a new random password; the old default no longer signs in.
        var reset = (await (await admin.PutAsync($"/api/v1/application-users/{id}/reset-password", null)).Content.ReadFromJsonAsync<JsonElement>()).EnumerateObject().Single().Value.GetString()!;
        Assert.Equal(HttpStatusCode.Unauthorized, (await factory.CreateClient().PostAsJsonAsync("/api/v1/auth/login", new { Username = "driver", Password = "password" })).StatusCode);
        // Signing in with the returned value succeeds, so it is now the driver's password.
        var driver = await factory.LoginAsync("driver", reset);

        // Without an Id the signed-in user's own password is changed.
        Assert.Equal(HttpStatusCode.OK, (await driver.PutAsJsonAsync("/api/v1/application-users/change-password", new { OldPassword = reset, NewPassword = "second" })).StatusCode);
        // The new password works at once for a fresh login.
        await factory.LoginAsync("driver", "second");
        var wrongOld = await driver.PutAsJsonAsync("/api/v1/application-users/change-password", new { OldPassword = reset, NewPassword = "third" });
        // Giving the wrong old password is a client error, 422, not 401.
        Assert.Equal(HttpStatusCode.UnprocessableEntity, wrongOld.StatusCode);
    }

    [Fact]
    public async Task Permissions_ListEveryPermission()
    {
        var admin = await factory.LoginAsync();
        var permissions = await admin.GetAsync<GetPermissionsResponse>("/api/v1/permissions");
        // Names are compared in order, so the endpoint must list permissions in enum order.
        Assert.Equal(Enum.GetNames<Contracts.v1.DataTypes.PermissionsEnum>(), permissions.Permissions.Select(p => p.Label));
    }

    [Fact]
    public async Task Routes_NeedATokenAndThePermissionNamed_AndClientErrorsGive422()
    {
        // A request without a token gets 401.
        Assert.Equal(HttpStatusCode.Unauthorized, (await factory.CreateClient().GetAsync("/api/v1/tenants")).StatusCode);

        var admin = await factory.LoginAsync();
        await admin.PostOkAsync("/api/v1/application-users", new { Username = "reader", Password = "pw", Permissions = new[] { new { PermissionId = 8 } } });
        var reader = await factory.LoginAsync("reader", "pw");
        // Permission 8 lets a user read tenants but not create them: the POST gets 403.
        Assert.Equal(HttpStatusCode.OK, (await reader.GetAsync("/api/v1/tenants")).StatusCode);
        Assert.Equal(HttpStatusCode.Forbidden, (await reader.PostAsJsonAsync("/api/v1/tenants", new { Name = "T", ShortName = "T", Billable = true })).StatusCode);

        // An empty tenant name fails validation with 422, and the validator's message appears in
        // the body.
        var invalid = await admin.PostAsJsonAsync("/api/v1/tenants", new { Name = "", ShortName = "X", Billable = true });
        Assert.Equal(HttpStatusCode.UnprocessableEntity, invalid.StatusCode);
        Assert.Contains("You must provide a tenant name.", await invalid.Content.ReadAsStringAsync());
    }
}
