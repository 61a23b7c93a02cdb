/*
 * Turns unhandled request exceptions into HTTP responses and structured Serilog entries. A
 * ClientException becomes a 422 whose JSON body carries its Content and is logged as a warning.
 * Any other exception becomes a plain-text 500 and is logged as an error with the exception
 * attached. Both paths log through LogForRequestContext, which adds culture, host, protocol and
 * request headers with credential headers redacted.
 */
using System.Net;
using Valtatia.Api.Common.Exceptions;
using Microsoft.AspNetCore.Diagnostics;
using Microsoft.AspNetCore.Http;
using Serilog;
using Serilog.Events;

namespace Valtatia.Api.Common.ExceptionHandlers;

public class GlobalExceptionHandler : IExceptionHandler
{
    private const string ExceptionMessageTemplate = "HTTP {RequestMethod} {RequestPath} responded {StatusCode}: {Message}";

    /// <summary>
    /// Matched case-insensitively, so "cookie" is redacted as well as "Cookie".
    /// </summary>
    private static readonly HashSet<string> SensitiveHeaders = new(StringComparer.OrdinalIgnoreCase)
    {
        "Authorization",
        "Proxy-Authorization",
        "Cookie",
    };

    public async ValueTask<bool> TryHandleAsync(HttpContext httpContext, Exception exception, CancellationToken cancellationToken)
    {
        switch (exception)
        {
            case ClientException clientException:
                LogForRequestContext(httpContext.Request)
                    .Warning(ExceptionMessageTemplate,
                        httpContext.Request.Method, httpContext.Request.Path,
                        (int)HttpStatusCode.UnprocessableEntity, clientException.Content);

                httpContext.Response.StatusCode = (int)HttpStatusCode.UnprocessableEntity;

                // The contentType entry is only a body field; WriteAsJsonAsync sets the real
                // Content-Type header itself.
                await httpContext.Response.WriteAsJsonAsync(new
                {
                    contentType = "application/json",
                    errors = clientException.Content,
                }, cancellationToken);

                break;

            default:
                httpContext.Response.StatusCode = (int)HttpStatusCode.InternalServerError;
                await httpContext.Response.WriteAsync("Internal Server Error", cancellationToken);

                LogForRequestContext(httpContext.Request)
                    .Error(exception, ExceptionMessageTemplate,
                        httpContext.Request.Method, httpContext.Request.Path,
                        (int)HttpStatusCode.InternalServerError, exception.Message);

                break;
        }

        // Returning true for every exception marks it handled, so no later IExceptionHandler runs.
        return true;
    }

    private static ILogger LogForRequestContext(HttpRequest request)
    {
        // Multi-valued headers are joined by StringValues.ToString, and destructuring is enabled
        // so the dictionary is logged as a structure.
        return Log.ForContext("Culture", System.Globalization.CultureInfo.CurrentCulture)
            .ForContext("RequestHeaders", request.Headers.ToDictionary(x => x.Key, h => SensitiveHeaders.Contains(h.Key) ? "[REDACTED]" : h.Value.ToString()), true)
            .ForContext("RequestHost", request.Host)
            .ForContext("RequestProtocol", request.Protocol);
    }
}
