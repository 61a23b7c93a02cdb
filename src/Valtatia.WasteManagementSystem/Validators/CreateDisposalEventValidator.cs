/*
 * Checks a new disposal event before it is created. The tenant must be given and must exist in the
 * database. The starting user must exist when one is named. At least one waste item is required,
 * and each item is checked by CreateWasteItemValidator using the same context. The existence
 * checks are async rules, so callers must run this with ValidateAsync.
 */
using Valtatia.WasteManagementSystem.Domain;
using FluentValidation;
using Microsoft.EntityFrameworkCore;

namespace Valtatia.WasteManagementSystem.Validators;

public class CreateDisposalEventValidator : AbstractValidator<DisposalEvent>
{
    public CreateDisposalEventValidator(WasteManagementSystemContext dbContext)
    {
        RuleFor(x => x.TenantId).MustAsync(async (tenantId, _) =>
            {
                var tenant = await dbContext.Tenants.FirstOrDefaultAsync(x => x.Id == tenantId);
                return tenant != null;
            })
            .WithMessage("Tenant does not exist.");

        // This is skipped when StartedById has no value, so an event with no starting user passes
        // this check.
        RuleFor(x => x.StartedById)
            .MustAsync(async (startedById, _) =>
            {
                var user = await dbContext.ApplicationUsers.FirstOrDefaultAsync(x => x.Id == startedById);
                return user != null;
            })
            .When(x => x.StartedById.HasValue)
            .WithMessage("Start By user does not exist.");

        RuleFor(x => x.TenantId).NotEmpty().WithMessage("A tenant is required.");

        RuleFor(x => x.StartedDateTime).NotEmpty().When(x => x.StartedDateTime.HasValue)
            .WithMessage("A valid start date is required.");

        // An empty list fails here, and each element is then checked against the bin rule.
        RuleFor(x => x.WasteItems).NotEmpty().WithMessage("Waste items are required.");
        RuleForEach(x => x.WasteItems).SetValidator(new CreateWasteItemValidator(dbContext));
    }
}
