/*
 * Checks that a tenant has a name, a short name and a billing status, with each rule failing with
 * its own message when the value is empty.
 */
using Valtatia.WasteManagementSystem.Domain;
using FluentValidation;

namespace Valtatia.WasteManagementSystem.Validators;

internal class TenantValidator : AbstractValidator<Tenant>
{
    public TenantValidator()
    {
        RuleFor(x => x.Name).NotEmpty().WithMessage("You must provide a tenant name.");
        RuleFor(x => x.ShortName).NotEmpty().WithMessage("You must provide a tenant short name.");
        RuleFor(x => x.Billable).NotEmpty().WithMessage("You must provide a tenant billing status.");
    }
}
