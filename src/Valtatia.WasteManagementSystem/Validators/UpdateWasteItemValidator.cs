/*
 * Checks a waste item being updated. The bin, waste type and processing user it refers to must
 * exist in the database, though the bin and user are checked only when given. Weight, charge, load
 * count, comment length and processed time must fall in their stated ranges. The lookups are async
 * rules and need ValidateAsync.
 */
using Valtatia.WasteManagementSystem.Domain;
using FluentValidation;
using Microsoft.EntityFrameworkCore;

namespace Valtatia.WasteManagementSystem.Validators;

public class UpdateWasteItemValidator : AbstractValidator<WasteItem>
{
    public UpdateWasteItemValidator(WasteManagementSystemContext dbContext)
    {
        RuleFor(x => x.WasteBinId)
            .MustAsync(async (wasteBinId, _) =>
            {
                var wasteBin = await dbContext.WasteBins.FirstOrDefaultAsync(x => x.Id == wasteBinId);
                return wasteBin != null;
            })
            .When(x => x.WasteBinId.HasValue)
            .WithMessage("Bin does not exist.");

        // Unlike the bin and user checks this has no When, so the lookup runs for every item, and
        // a missing type is also reported by the later NotEmpty rule.
        RuleFor(x => x.WasteTypeId)
            .MustAsync(async (wasteTypeId, _) =>
            {
                var wasteType = await dbContext.WasteTypes.FirstOrDefaultAsync(x => x.Id == wasteTypeId);
                return wasteType != null;
            })
            .WithMessage("Waste type does not exist.");

        RuleFor(x => x.ProcessedById)
            .MustAsync(async (processedById, _) =>
            {
                var processedBy = await dbContext.ApplicationUsers.FirstOrDefaultAsync(x => x.Id == processedById);
                return processedBy != null;
            })
            .When(x => x.ProcessedById.HasValue)
            .WithMessage("Processed by Id does not exist.");

        // Zero is accepted and a null weight skips the check; for example 0 passes and -0.5 fails.
        RuleFor(x => x.RecordedWeight)
            .GreaterThanOrEqualTo(0)
            .When(x => x.RecordedWeight.HasValue)
            .WithMessage("Recorded Weight must be greater than or equal to 0.");

        RuleFor(x => x.WasteTypeId).NotEmpty().WithMessage("WasteType must be provided.");

        RuleFor(x => x.DisposalCharge)
            .GreaterThanOrEqualTo(0)
            .WithMessage("Disposal charge must be greater than or equal to zero.");

        // One load passes, while zero or a negative count fails.
        RuleFor(x => x.NumberOfLoads)
            .GreaterThan(0)
            .WithMessage("Number of loads must be greater than zero.");

        // A comment of exactly 1000 characters passes and 1001 fails; a null comment skips the
        // check.
        RuleFor(x => x.Comment)
            .MaximumLength(1000)
            .When(x => x.Comment != null)
            .WithMessage("Comment cannot be longer than a 1000 characters.");

        RuleFor(x => x.ProcessedTime).GreaterThan(DateTimeOffset.MinValue)
            .When(x => x.ProcessedTime.HasValue)
            .WithMessage("A valid processed time must be provided.");
    }
}
