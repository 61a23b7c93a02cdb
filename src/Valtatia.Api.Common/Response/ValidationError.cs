namespace Valtatia.Api.Common.Response;

/// <summary>
/// Error shapes returned to the client.
/// </summary>
public class ValidationError
{
    public class Message
    {
        public string ErrorMessage { get; set; } = string.Empty;
    }
}
