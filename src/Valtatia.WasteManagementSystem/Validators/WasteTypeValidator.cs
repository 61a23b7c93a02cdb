/*
 * Holds the database-free rules shared by the create and update WasteType validators: Name,
 * ByVolume and StandardCharge are required, and the charge must not be negative.
 */
using Valtatia.WasteManagementSystem.Domain;
using FluentValidation;

namespace Valtatia.WasteManagementSystem.Validators
{
    public class WasteTypeValidator : AbstractValidator<WasteType>
    {
        public WasteTypeValidator()
        {

            RuleFor(x => x.Name)
                .NotEmpty().WithMessage("You must provide a Waste Type name.");

            // NotEmpty fails on null or on the default value of the property's type.
            RuleFor(x => x.ByVolume)
                .NotEmpty();

            RuleFor(x => x.StandardCharge)
                .NotEmpty().WithMessage("You must provide a Standard Charge.");


            // This is checked separately from the NotEmpty rule above, and each rule adds its own
            // failure message.
            RuleFor(x => x.StandardCharge)
                .GreaterThanOrEqualTo(0)
                .WithMessage("Standard Charge must be greater than or equal to 0.");
        }
    }
}
