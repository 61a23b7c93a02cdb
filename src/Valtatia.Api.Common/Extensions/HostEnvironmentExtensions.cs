/*
 * Detects the custom "UnitTesting" host environment; IsEnvironment ignores case, so "unittesting"
 * also matches.
 */
using Microsoft.Extensions.Hosting;

namespace Valtatia.Api.Common.Extensions;

public static class HostEnvironmentExtensions
{
    public const string UnitTesting = "UnitTesting";

    public static bool IsUnitTesting(this IHostEnvironment environment)
    {
        return environment.IsEnvironment(UnitTesting);
    }
}
