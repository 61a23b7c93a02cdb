/*
 * Rejects an application user whose username or stored password hash is null, empty or whitespace,
 * giving each failing field its own message.
 */
using FluentValidation;
using Valtatia.WasteManagementSystem.Domain;

namespace Valtatia.WasteManagementSystem.Validators
{
    public class ApplicationUserValidator : AbstractValidator<ApplicationUser>
    {
        public ApplicationUserValidator()
        {
            RuleFor(x => x.Username).NotEmpty().WithMessage("You must provide a username.");
            RuleFor(x => x.HashedPassword).NotEmpty().WithMessage("You must provide a password.");
        }
    }
}
