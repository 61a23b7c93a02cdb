/*
 * Contract for running a command chosen by type, after applying the caller's parameter setter.
 */
using Valtatia.Api.Common.ResultObject;

namespace Valtatia.Api.Common.CQRS.Commands;

public interface ICommandDispatcher
{
    Task<CommandResult> DispatchAsync<TCommand>(Action<TCommand>? initialiseParameters = null) where TCommand : class, IDispatchableCommand;
}
