using Microsoft.Extensions.DependencyInjection;
using Valtatia.Api.Common.ResultObject;

namespace Valtatia.Api.Common.CQRS.Commands;

/// <summary>
/// Resolves the command from the container, sets its parameters and dispatches it.
/// </summary>
public class CommandDispatcher(IServiceProvider serviceProvider) : ICommandDispatcher
{
    public Task<CommandResult> DispatchAsync<TCommand>(Action<TCommand>? initialiseParameters = null) where TCommand : class, IDispatchableCommand
    {
        var command = serviceProvider.GetRequiredService<TCommand>();
        initialiseParameters?.Invoke(command);
        return command.DispatchAsync();
    }
}
