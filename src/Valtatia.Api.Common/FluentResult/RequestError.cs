using System.Net;
using FluentResults;

namespace Valtatia.Api.Common.FluentResult;

/// <summary>
/// A FluentResults error carrying the HTTP status that the caller is answered with.
/// </summary>
public class RequestError(string message, HttpStatusCode statusCode) : Error(message)
{
    public HttpStatusCode StatusCode { get; } = statusCode;
}
