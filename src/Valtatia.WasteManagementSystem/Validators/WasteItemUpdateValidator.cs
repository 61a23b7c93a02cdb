/*
 * Validates an update to a WasteItem against the database and against simple value ranges. Each
 * optional foreign key (bin, tenant, waste type, processing user) is looked up in its table
 * through the injected context only when it has a value, so a null id passes without a query. The
 * other rules check weight, charge, load count, comment length and processed time. The lookups use
 * MustAsync, so the validator has to be run with ValidateAsync.
 */
using Valtatia.WasteManagementSystem.Domain;
using FluentValidation;
using Microsoft.EntityFrameworkCore;

namespace Valtatia.WasteManagementSystem.Validators
{
    public class WasteItemUpdateValidator : AbstractValidator<WasteItem>
    {
        public WasteItemUpdateValidator(WasteManagementSystemContext dbContext)
        {
            
            // Each lookup is a separate database query. The cancellation token is discarded as
            // `_`, so it cannot stop the query.
            RuleFor(x => x.WasteBinId).MustAsync(async (wasteBinId, _) => await dbContext.WasteBins.FirstOrDefaultAsync(x => x.Id == wasteBinId) != null)
                .When(x => x.WasteBinId.HasValue).WithMessage("Bin does not exist.");

            RuleFor(x => x.TenantId).MustAsync(async (tenantId, _) => await dbContext.Tenants.FirstOrDefaultAsync(x => x.Id == tenantId) != null)
                .When(x => x.TenantId.HasValue).WithMessage("Tenant does not exist.");

            RuleFor(x => x.WasteTypeId).MustAsync(async (wasteTypeId, _) => await dbContext.WasteTypes.FirstOrDefaultAsync(x => x.Id == wasteTypeId) != null)
                .When(x => x.WasteTypeId.HasValue).WithMessage("Waste type does not exist.");

            RuleFor(x => x.ProcessedById).MustAsync(async (processedById, _) => await dbContext.ApplicationUsers.FirstOrDefaultAsync(x => x.Id == processedById) != null)
                .When(x => x.ProcessedById.HasValue).WithMessage("Processed by Id does not exist.");

            RuleFor(x => x.RecordedWeight).GreaterThanOrEqualTo(0)
                .When(x => x.RecordedWeight.HasValue)
                .WithMessage("Recorded Weight must be greater than or equal to 0.");

            // Unlike RecordedWeight, this rule and the load count rule below have no When guard.
            RuleFor(x => x.DisposalCharge).GreaterThanOrEqualTo(0).WithMessage("Disposal charge must be greater than or equal to zero.");

            // A value of 0 fails here, so 1 is the smallest count accepted.
            RuleFor(x => x.NumberOfLoads).GreaterThan(0).WithMessage("Number of loads must be greater than zero.");

            RuleFor(x => x.Comment).MaximumLength(1000)
                .When(x => x.Comment != null).WithMessage("Comment cannot be longer than a 1000 characters.");

            // This rejects DateTimeOffset.MinValue, which is the default value of an unset
            // DateTimeOffset.
            RuleFor(x => x.ProcessedTime).GreaterThan(DateTimeOffset.MinValue).When(x => x.ProcessedTime.HasValue)
                .WithMessage("A valid processed time must be provided.");
        }
    }
}
