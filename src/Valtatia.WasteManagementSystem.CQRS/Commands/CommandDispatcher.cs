using System;
using System.Threading.Tasks;
using FluentResults;
using Microsoft.Extensions.DependencyInjection;

namespace Valtatia.WasteManagementSystem.CQRS.Commands
{
    /// <summary>
    /// CommandDispatcher class represents a command dispatcher
    /// </summary>
    /// <remarks>
    /// Constructor
    /// </remarks>
    /// <param name="serviceProvider">service provider</param>
    public class CommandDispatcher(IServiceProvider serviceProvider) : ICommandDispatcher
    {
        /// <summary>
        /// DispatchAsync method dispatches the command
        /// </summary>
        /// <typeparam name="TDispatchableCommand">type</typeparam>
        /// <param name="parameters">parameters</param>
        /// <returns>task</returns>
        Task<Result> ICommandDispatcher.DispatchAsync<TDispatchableCommand>(Action<TDispatchableCommand> parameters)
        {
            // The command must be registered in the container, else GetRequiredService throws
            // before anything runs.
            var command = serviceProvider.GetRequiredService<TDispatchableCommand>();
            // Parameters are set on the resolved instance before dispatch, so a shared
            // registration would carry them over.
            parameters?.Invoke(command);
            // The returned task is not awaited here; failures come back through the Result or when
            // awaited.
            return command.DispatchAsync();
        }
    }
}
