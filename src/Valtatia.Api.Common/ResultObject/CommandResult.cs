using System.Net;

namespace Valtatia.Api.Common.ResultObject;

/// <summary>
/// Outcome of a command: success, or the errors that stopped it.
/// </summary>
public class CommandResult
{
    public List<CommandResultError> Errors { get; } = [];

    public bool IsSuccess => Errors.Count == 0;

    public static CommandResult Ok() => new();

    public static CommandResult Fail(CommandResultError error) => Fail([error]);

    public static CommandResult Fail(List<CommandResultError> errors)
    {
        var result = new CommandResult();
        result.Errors.AddRange(errors);
        return result;
    }
}

/// <summary>
/// A message and the HTTP status that the caller is answered with.
/// </summary>
public class CommandResultError(string message, HttpStatusCode statusCode)
{
    public string Message { get; } = message;

    public HttpStatusCode StatusCode { get; } = statusCode;
}

public class RequestError(string message, HttpStatusCode statusCode) : CommandResultError(message, statusCode);

/// <summary>
/// A JSON patch operation that could not be applied.
/// </summary>
public class PatchRequestError(string message) : CommandResultError(message, HttpStatusCode.BadRequest);
