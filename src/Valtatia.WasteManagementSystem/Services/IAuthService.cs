using Valtatia.WasteManagementSystem.Contracts.v1.Request;

namespace Valtatia.WasteManagementSystem.Services;

/// <summary>
/// The returned token is used for calls to all services after sign-in.
/// </summary>
public interface IAuthService
{
	/// <summary>
	/// Authenticates the user in the database. If successsful, creates
	/// a token for communication with all services
	/// </summary>
	/// <param name="request">the login request</param>
	Task<string> LoginAsync(LoginRequest request);
}
