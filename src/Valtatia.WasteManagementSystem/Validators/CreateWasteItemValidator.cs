/*
 * Checks one waste item being created: if it names a bin, that bin must exist in the database, and
 * an item with no bin passes. CreateDisposalEventValidator applies it to each item.
 */
using Valtatia.WasteManagementSystem.Domain;
using FluentValidation;
using Microsoft.EntityFrameworkCore;

namespace Valtatia.WasteManagementSystem.Validators;

public class CreateWasteItemValidator : AbstractValidator<WasteItem>
{
    public CreateWasteItemValidator(WasteManagementSystemContext dbContext)
    {
        RuleFor(x => x.WasteBinId)
            .MustAsync(async (wasteBinId, _) =>
            {
                var wasteBin = await dbContext.WasteBins.FirstOrDefaultAsync(x => x.Id == wasteBinId);
                return wasteBin != null;
            })
            .When(x => x.WasteBinId.HasValue)
            .WithMessage("Bin does not exist.");
    }
}
