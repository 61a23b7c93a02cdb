/*
 * Checks a new waste type. Its name must not equal any stored waste type's name once spaces are
 * trimmed from both sides. The shared WasteTypeValidator rules are also applied to the whole
 * object.
 */
using Valtatia.WasteManagementSystem.Domain;
using FluentValidation;
using Microsoft.EntityFrameworkCore;

namespace Valtatia.WasteManagementSystem.Validators;

public class CreateWasteTypeValidator : AbstractValidator<WasteType>
{
    public CreateWasteTypeValidator(WasteManagementSystemContext dbContext)
    {
        RuleFor(x => x.Name)
            .CustomAsync(async (name, context, cancellationToken) =>
            {
                // A blank or whitespace name skips the query and adds no duplicate failure here.
                if (string.IsNullOrWhiteSpace(name))
                {
                    return;
                }
                //Make sure the Name is not already Registered
                var existingWasteTypeByName = await dbContext
                    .WasteTypes
                    .FirstOrDefaultAsync(x => x.Name != null && x.Name.Trim() == name.Trim());

                // For example, a new name "Glass " matches a stored " Glass", since both trim to
                // "Glass", and the failure is reported on Name.
                if (existingWasteTypeByName != null)
                {
                    context.AddFailure(new FluentValidation.Results.ValidationFailure("Name",
                        "A Waste Type. With that name has already been added."));
                }
            });

        RuleFor(x => x).SetValidator(new WasteTypeValidator());
    }
}
