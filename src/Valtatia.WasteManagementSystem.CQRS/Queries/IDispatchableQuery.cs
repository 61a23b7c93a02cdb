/*
 * Queries implement this to produce their own reference-type result asynchronously.
 */
namespace Valtatia.WasteManagementSystem.CQRS.Queries;

public interface IDispatchableQuery<T> where T : class
{
    Task<T> DispatchAsync();
}
