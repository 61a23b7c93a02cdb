/*
 * Exception carrying an arbitrary error payload, which the global handler returns as a 422 body.
 */
using FluentValidation.Results;

namespace Valtatia.Api.Common.Exceptions;

using static Response.ValidationError;

public class ClientException : Exception
{
    public object Content { get; private set; }

    public ClientException(object content)
    {
        Content = content;
    }

    public static ClientException CreateWithValidationResult(ValidationResult content)
    {
        // Lazy projection, enumerated when serialized, keeping only message, property name and
        // error code per failure.
        var errors = content
            .Errors
            .Select(e => new
            {
                ErrorMessage = e.ErrorMessage,
                PropertyName = e.PropertyName,
                ErrorCode = e.ErrorCode,
            });

        return new ClientException(errors);
    }

    public static ClientException CreateWithMessage(string message)
    {
        var content = new Message
        {
            ErrorMessage = message,
        };

        // Wrapped in an array so a single message still serializes as a list.
        return new ClientException(new object[] { content });
    }
}
