/*
 * Checks that a bin colour has a non-blank name and non-blank background and foreground values.
 * Each rule runs independently, so one call can report all three messages.
 */
using FluentValidation;
using Valtatia.WasteManagementSystem.Domain;

namespace Valtatia.WasteManagementSystem.Validators
{
    public class BinColourValidator : AbstractValidator<BinColour>
    {
        public BinColourValidator()
        {
            RuleFor(x => x.Name).NotEmpty().WithMessage("You must provide a colour name.");
            RuleFor(x => x.UIBackground).NotEmpty().WithMessage("You must provide a background colour.");
            RuleFor(x => x.UIForeground).NotEmpty().WithMessage("You must provide a foreground colour.");
        }
    }
}
