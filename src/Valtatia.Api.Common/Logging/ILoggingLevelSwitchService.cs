/*
 * Supplies the Serilog level switch that production sinks follow.
 */
using Serilog.Core;

namespace Valtatia.Api.Common.Logging;

public interface ILoggingLevelSwitchService
{
    public LoggingLevelSwitch CurrentLoggingLevel { get; }
}
