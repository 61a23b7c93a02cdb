/*
 * Validates an edited WasteType with the same trimmed duplicate-name query used on creation, but
 * ignores the record being edited. It then applies the shared WasteTypeValidator rules.
 */
using Valtatia.WasteManagementSystem.Domain;
using FluentValidation;
using Microsoft.EntityFrameworkCore;

namespace Valtatia.WasteManagementSystem.Validators
{
    public class WasteTypeUpdateValidator: AbstractValidator<WasteType>
    {
        public WasteTypeUpdateValidator(WasteManagementSystemContext dbContext)
        {

            // The rule targets the whole object because the query needs both Name and Id.
            RuleFor(x => x)
                .CustomAsync(async (wasteTypeObject, context, cancellationToken) =>
                {
                    if (string.IsNullOrWhiteSpace(wasteTypeObject.Name)) return;

                    // Excluding the record's own Id lets an update keep its current name. For
                    // example, saving type 5 under its stored name matches only row 5, which the
                    // Id filter removes, so no failure is added.
                    var nameExists = await dbContext.WasteTypes
                        .FirstOrDefaultAsync(x => x.Name != null && x.Name.Trim() == wasteTypeObject.Name.Trim()
                        && x.Id != wasteTypeObject.Id);

                    if (nameExists != null)
                    {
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
