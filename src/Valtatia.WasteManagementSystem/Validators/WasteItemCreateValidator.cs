/*
 * Checks on creation that a waste item's optional bin and tenant references point to existing
 * rows, and a null reference skips its check.
 */
namespace Valtatia.WasteManagementSystem.Validators;

using Valtatia.WasteManagementSystem.Domain;
using FluentValidation;
using Microsoft.EntityFrameworkCore;

public class WasteItemCreateValidator : AbstractValidator<WasteItem>
{
    public WasteItemCreateValidator(WasteManagementSystemContext dbContext)
    {
        // Find looks up by primary key synchronously, checking tracked entities before querying
        // the database.
        RuleFor(x => x.WasteBinId)
            .Must((_, wasteBinId) => dbContext.WasteBins.Find(wasteBinId) != null).WithMessage("Bin does not exist.")
            .When(x => x.WasteBinId.HasValue);
        RuleFor(x => x.TenantId)
            .Must((_, tenantId) => dbContext.Tenants.Find(tenantId) != null).WithMessage("Tenant does not exist.")
            .When(x => x.TenantId.HasValue);
    }
}
