/*
 * Commands implement this to execute themselves, reporting outcome as Result.
 */
using FluentResults;

namespace Valtatia.WasteManagementSystem.CQRS.Commands;

public interface IDispatchableCommand
{
    Task<Result> DispatchAsync();
}
