using Microsoft.Extensions.DependencyInjection;

namespace Valtatia.WasteManagementSystem.CQRS.Queries
{
    /// <summary>
    /// QueryDispatcher class represents a query dispatcher
    /// </summary>
    /// <remarks>
    /// Constructor
    /// </remarks>
    /// <param name="serviceProvider">service provider</param>
    public class QueryDispatcher(IServiceProvider serviceProvider) : IQueryDispatcher
    {
        /// <summary>
        /// DispatchAsync method dispatches the query
        /// </summary>
        /// <typeparam name="T">type</typeparam>
        /// <typeparam name="TDispatchableQuery">type</typeparam>
        /// <param name="parameters">parameters</param>
        /// <returns>task</returns>
        Task<T> IQueryDispatcher.DispatchAsync<TDispatchableQuery, T>(Action<TDispatchableQuery> parameters)
        {
            // The query must be registered in the container, else GetRequiredService throws. Its
            // lifetime decides whether callers share one instance.
            var query = serviceProvider.GetRequiredService<TDispatchableQuery>();
            // A null delegate is allowed, so the query runs with whatever state the container gave
            // it.
            parameters?.Invoke(query);
            // The task is returned without awaiting, so exceptions surface when the caller awaits.
            return query.DispatchAsync();
        }
    }
}
