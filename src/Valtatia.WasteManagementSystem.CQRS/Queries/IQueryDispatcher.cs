/*
 * Resolves a query by type, optionally initialises it, then returns its DispatchAsync task.
 */
namespace Valtatia.WasteManagementSystem.CQRS.Queries;

public interface IQueryDispatcher
{
    Task<T> DispatchAsync<TDispatchableQuery, T>(Action<TDispatchableQuery> initialiseParameters = null)
        where TDispatchableQuery : class, IDispatchableQuery<T> where T : class;
}
