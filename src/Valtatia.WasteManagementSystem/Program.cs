/*
 * Builds and runs the web host. It wires up configuration and logging, chooses the EF Core store,
 * and registers validators, the command and query classes, both command dispatchers and the query
 * dispatcher. It also adds the RFID background services and SignalR, then sets up JWT
 * authentication and one authorization policy per permission. After building, it creates the
 * database before any request is served. It then sets the middleware order and maps the
 * controllers and the activity hub.
 */
using System.Reflection;
using System.Text;
using FluentValidation;
using Microsoft.AspNetCore.Authentication.JwtBearer;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.DependencyInjection.Extensions;
using Microsoft.IdentityModel.Tokens;
using Serilog;
using Valtatia.Api.Common.ExceptionHandlers;
using Valtatia.Api.Common.Extensions;
using Valtatia.Api.Common.Logging;
using Valtatia.WasteManagementSystem;
using Valtatia.WasteManagementSystem.Commands.V1;
using Valtatia.WasteManagementSystem.Contracts.v1.DataTypes;
using Valtatia.WasteManagementSystem.Domain;
using Valtatia.WasteManagementSystem.Hubs;
using Valtatia.WasteManagementSystem.Queries.V1;
using Valtatia.WasteManagementSystem.RfidProcessing;
using Valtatia.WasteManagementSystem.Services;
using Valtatia.WasteManagementSystem.Validators;

var builder = WebApplication.CreateBuilder(args);

builder.SetConfigSource<Program>("3f6d2a7e-5b8c-4d1e-9a0f-7c2b4e6d8a10");
// Production adds appsettings.json again above; settings given on the command line keep the last word.
builder.Configuration.AddCommandLine(args);
builder.AddControllers();
// A singleton, so every consumer gets the same LoggingLevelSwitch instance.
builder.Services.AddSingleton<ILoggingLevelSwitchService, LoggingLevelSwitchService>();
builder.AddLogging(Assembly.GetExecutingAssembly());
// Environments that AddLogging leaves alone still hand the RFID services the static logger.
builder.Services.TryAddSingleton<Serilog.ILogger>(_ => Log.Logger);

// AddDbContext registers the context as scoped, so each request gets its own instance.
builder.Services.AddDbContext<WasteManagementSystemContext>(options =>
{
    // SQL Server is the service's database. UseInMemoryDatabase switches to EF Core's in-memory
    // store, its stand-in on machines where SQL Server cannot run.
    if (builder.Configuration.GetValue<bool>("UseInMemoryDatabase"))
    {
        // Contexts given the same in-memory database name share its data within the process.
        options.UseInMemoryDatabase("WasteManagementSystem");
    }
    else
    {
        // Reads ConnectionStrings:DefaultConnection from configuration.
        options.UseSqlServer(builder.Configuration.GetConnectionString("DefaultConnection"));
    }
});

// These entity types have one validator each, resolved as IValidator<T>.
builder.Services.AddScoped<IValidator<ApplicationUser>, ApplicationUserValidator>();
builder.Services.AddScoped<IValidator<BinColour>, BinColourValidator>();
builder.Services.AddScoped<IValidator<Forklift>, ForkliftValidator>();
builder.Services.AddScoped<IValidator<Tenant>, TenantValidator>();
builder.Services.AddScoped<IValidator<WasteBin>, WasteBinValidator>();
// Waste types, waste items and disposal events have separate create and update validators,
// registered under their class names as keys; they can be resolved only by that key, not as plain
// IValidator<T>.
builder.Services.AddKeyedScoped<IValidator<WasteType>, WasteTypeCreateValidator>(nameof(WasteTypeCreateValidator));
builder.Services.AddKeyedScoped<IValidator<WasteType>, WasteTypeUpdateValidator>(nameof(WasteTypeUpdateValidator));
builder.Services.AddKeyedScoped<IValidator<WasteItem>, WasteItemCreateValidator>(nameof(WasteItemCreateValidator));
builder.Services.AddKeyedScoped<IValidator<WasteItem>, WasteItemUpdateValidator>(nameof(WasteItemUpdateValidator));
builder.Services.AddKeyedScoped<IValidator<DisposalEvent>, CreateDisposalEventValidator>(nameof(CreateDisposalEventValidator));

// Registers, as itself, every concrete class in the command and query namespaces that implements
// an interface whose name starts with "IDispatchable"; this is what lets the dispatchers resolve a
// command or query by type. ProcessRfidActivityCommand is left out of this registration.
foreach (var type in typeof(Program).Assembly.GetTypes().Where(t => t.IsClass && !t.IsAbstract
    && (t.Namespace == typeof(CreateTenantCommand).Namespace || t.Namespace == typeof(GetTenantQuery).Namespace)
    && t.GetInterfaces().Any(i => i.Name.StartsWith("IDispatchable"))
    && t != typeof(ProcessRfidActivityCommand)))
{
    // Scoped, so each request gets fresh instances and parameters set for one request never reach
    // another.
    builder.Services.AddScoped(type);
}
// The two command dispatcher interfaces share a name, so both are fully qualified: the common one
// returns CommandResult and the project's one is used for disposal events.
builder.Services.AddScoped<Valtatia.Api.Common.CQRS.Commands.ICommandDispatcher, Valtatia.Api.Common.CQRS.Commands.CommandDispatcher>();
builder.Services.AddScoped<Valtatia.WasteManagementSystem.CQRS.Commands.ICommandDispatcher, Valtatia.WasteManagementSystem.CQRS.Commands.CommandDispatcher>();
builder.Services.AddScoped<Valtatia.WasteManagementSystem.CQRS.Queries.IQueryDispatcher, Valtatia.WasteManagementSystem.CQRS.Queries.QueryDispatcher>();
builder.Services.AddScoped<IAuthService, AuthService>();

// A singleton, so one aging list instance is shared by everything that resolves IAgingList.
builder.Services.AddSingleton<IAgingList, RfidAgingList>();
// Hosted services start with the host and run alongside request handling.
builder.Services.AddHostedService<RfidReadingQueueService>();
builder.Services.AddHostedService<RfidActivityDetectionService>();
builder.Services.AddSignalR();

builder.Services.AddAuthentication(JwtBearerDefaults.AuthenticationScheme).AddJwtBearer(options =>
{
    // The key is the UTF-8 bytes of JwtSettings:Token. Issuer and audience validation are on by
    // default, so tokens must carry these configured values.
    options.TokenValidationParameters = new TokenValidationParameters
    {
        ValidateIssuerSigningKey = true,
        IssuerSigningKey = new SymmetricSecurityKey(Encoding.UTF8.GetBytes(builder.Configuration["JwtSettings:Token"]!)),
        ValidIssuer = builder.Configuration["JwtSettings:Issuer"],
        ValidAudience = builder.Configuration["JwtSettings:Audience"],
    };
});
builder.Services.AddAuthorization(options =>
{
    // Each PermissionsEnum name becomes a policy that requires a "Permissions" claim with that
    // exact name as its value; an Authorize attribute that names no such member fails when a
    // request reaches it.
    foreach (var permission in Enum.GetNames<PermissionsEnum>())
    {
        options.AddPolicy(permission, policy => policy.RequireClaim("Permissions", permission));
    }
});
// UseExceptionHandler below uses this registered handler, and AddProblemDetails gives the
// problem-details response shape.
builder.Services.AddExceptionHandler<GlobalExceptionHandler>();
builder.Services.AddProblemDetails();

var app = builder.Build();

// A scope is needed because the context is scoped; EnsureCreated does nothing when the database
// already exists.
using (var scope = app.Services.CreateScope())
{
    // Creates the store with its seed data: the permissions and the administrator.
    scope.ServiceProvider.GetRequiredService<WasteManagementSystemContext>().Database.EnsureCreated();
}

// The exception handler comes first so that it wraps everything after it. Authentication must come
// before authorization so that policies see the signed-in user's claims.
app.UseExceptionHandler();
app.UseAuthentication();
app.UseAuthorization();
app.MapControllers();
// Clients connect to the activity hub at this path.
app.MapHub<ActivityHub>("/hubs/activity");

app.Run();

public partial class Program;
