/*
 * Registers a new application user. DispatchAsync hashes the password from the request and builds
 * an active user. It validates that user and rejects the request if the username is already taken,
 * ignoring case. It then attaches the requested permissions and saves the user and its permission
 * rows together. SetParameters must be called before DispatchAsync.
 */
using Valtatia.Api.Common.CQRS.Commands;
using Valtatia.Api.Common.Exceptions;
using Valtatia.Api.Common.ResultObject;
using Valtatia.WasteManagementSystem.Contracts.v1.Request;
using Valtatia.WasteManagementSystem.Domain;
using Valtatia.WasteManagementSystem.Services;
using FluentValidation;
using System.Net;

namespace Valtatia.WasteManagementSystem.Commands.V1;

public class CreateApplicationUserCommand : IDispatchableCommand
{
    private readonly WasteManagementSystemContext _dbContext;
    private readonly IValidator<ApplicationUser> _createValidator;
    private CreateApplicationUserRequest _createRequest;

    public CreateApplicationUserCommand(
        WasteManagementSystemContext dbContext,
        IValidator<ApplicationUser> validator)
    {
        _dbContext = dbContext;
        _createValidator = validator;
    }

    public void SetParameters(CreateApplicationUserRequest createRequest)
    {
        _createRequest = createRequest;
    }

    public async Task<CommandResult> DispatchAsync()
    {
        // The hash is built from the whole request before anything is validated.
        var hashedPassword = AuthService.HashPassword(_createRequest);

        var user = new ApplicationUser
        {
            Username = _createRequest.Username,
            HashedPassword = hashedPassword,
            Active = true,
        };

        // The validator sees the entity, so its rules check the hashed password, not the raw one
        // from the request.
        var validationResult = _createValidator.Validate(user);
        if(!validationResult.IsValid)
        {
            throw ClientException.CreateWithValidationResult(validationResult);
        }

        // Both sides are lower-cased, so "Admin" matches an existing "admin". A duplicate returns
        // a BadRequest failure instead of throwing.
        var matchedUsers = _dbContext.ApplicationUsers.Where(u => u.Username.ToLower() == _createRequest.Username.ToLower()).ToList();

        if (matchedUsers.Count > 0)
        {
            return CommandResult.Fail(new RequestError("Username is already in use", HttpStatusCode.BadRequest));
        }

        // Each permission is added to the user's collection, so it is inserted by the same
        // SaveChangesAsync call as the user.
        _createRequest.Permissions.ForEach(p =>
        {
            user.ApplicationUserPermissions.Add(new ApplicationUserPermission
            {
                ApplicationUserId = p.ApplicationUserId,
                PermissionId = p.PermissionId,
            });
        });

        _dbContext.ApplicationUsers.Add(user);

        var result = await _dbContext.SaveChangesAsync();

        // A save that writes nothing is reported as UnprocessableEntity.
        return result > 0 ? CommandResult.Ok() : CommandResult.Fail(new RequestError("Application User was not created.", HttpStatusCode.UnprocessableEntity));
    }
}
