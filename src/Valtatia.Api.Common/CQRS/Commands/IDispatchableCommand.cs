using Valtatia.Api.Common.ResultObject;

namespace Valtatia.Api.Common.CQRS.Commands;

public interface IDispatchableCommand
{
    /// <summary>
    /// Outcome is reported as a CommandResult, whose errors carry the HTTP status to answer with.
    /// </summary>
    Task<CommandResult> DispatchAsync();
}
