/*
 * Runs a command chosen by type; the initialiser may be omitted.
 */
using FluentResults;

namespace Valtatia.WasteManagementSystem.CQRS.Commands;

public interface ICommandDispatcher
{
    Task<Result> DispatchAsync<TCommand>(Action<TCommand> initialiseParameters = null) where TCommand : class, IDispatchableCommand;
}
