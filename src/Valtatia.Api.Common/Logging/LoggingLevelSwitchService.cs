using Serilog.Core;

namespace Valtatia.Api.Common.Logging;

/// <summary>
/// Holds the one level switch that every production sink is controlled by.
/// </summary>
public class LoggingLevelSwitchService : ILoggingLevelSwitchService
{
    public LoggingLevelSwitch CurrentLoggingLevel { get; } = new();
}
