/*
 * Validates a waste type being updated. It fails on Name when another waste type already has the
 * same name after trimming, then applies the WasteTypeValidator rules to the same object.
 */
using Valtatia.WasteManagementSystem.Domain;
using FluentValidation;
using Microsoft.EntityFrameworkCore;

namespace Valtatia.WasteManagementSystem.Validators;

public class UpdateWasteTypeValidator: AbstractValidator<WasteType>
{
    public UpdateWasteTypeValidator(WasteManagementSystemContext dbContext)
    {
        RuleFor(x => x)
            .CustomAsync(async (wasteTypeObject, context, cancellationToken) =>
            {
                if (string.IsNullOrWhiteSpace(wasteTypeObject.Name))
                {
                    // A blank or whitespace name skips the duplicate lookup.
                    return;
                }
                
                // Excluding the record's own Id lets an update keep its current name; for example,
                // renaming type 3 to " Glass " fails if type 5 is already named "Glass".
                var isDuplicate = await dbContext.WasteTypes
                    .FirstOrDefaultAsync(x =>
                        x.Name != null && 
                        x.Name.Trim() == wasteTypeObject.Name.Trim() &&
                        x.Id != wasteTypeObject.Id);
                if (isDuplicate != null)
                {
                    context.AddFailure(new FluentValidation.Results.ValidationFailure("Name", $"A Waste Type. With that name has already been added."));                    
                }
            });
        
        RuleFor(x => x)
            .SetValidator(new WasteTypeValidator());
    }
}
