/*
 * Validates a new WasteType. An async rule checks the database for an existing type whose trimmed
 * name equals the trimmed candidate name, and then the shared WasteTypeValidator rules run on the
 * whole object.
 */
using Valtatia.WasteManagementSystem.Domain;
using FluentValidation;
using Microsoft.EntityFrameworkCore;

namespace Valtatia.WasteManagementSystem.Validators
{
    public class WasteTypeCreateValidator : AbstractValidator<WasteType>
    {
        public WasteTypeCreateValidator(WasteManagementSystemContext dbContext)
        {
            RuleFor(x => x.Name)
                .CustomAsync(async (name, context, cancellationToken) =>
                {
                    // Blank names skip the query, because WasteTypeValidator's NotEmpty rule
                    // reports them instead.
                    if (string.IsNullOrWhiteSpace(name)) return;

                    // Both sides are trimmed, so "Glass " matches a stored " Glass".
                    var nameExists = await dbContext.WasteTypes
                        .FirstOrDefaultAsync(x => x.Name != null && x.Name.Trim() == name.Trim());

                    if (nameExists != null)
                    {
                        // The failure is added under the Name property, so it is reported against
                        // that field.
                        context.AddFailure(new FluentValidation.Results.ValidationFailure
                        ("Name", "A Waste Type. With that name has already been added.")
                        );
                    }
                });

                RuleFor(x => x)
                    .SetValidator(new WasteTypeValidator());

        }
    }
}
