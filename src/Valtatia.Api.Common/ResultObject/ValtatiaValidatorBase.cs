using FluentValidation;
using FluentValidation.Results;

namespace Valtatia.Api.Common.ResultObject;

/// <summary>
/// Lets rules read the context of the validation running now, for example to exclude the
/// instance's own record from a uniqueness check.
/// </summary>
public abstract class ValtatiaValidatorBase<T> : AbstractValidator<T>
{
    protected ValidationContext<T> ValidationContext { get; private set; } = null!;

    public override ValidationResult Validate(ValidationContext<T> context)
    {
        ValidationContext = context;
        return base.Validate(context);
    }

    public override Task<ValidationResult> ValidateAsync(ValidationContext<T> context, CancellationToken cancellation = default)
    {
        ValidationContext = context;
        return base.ValidateAsync(context, cancellation);
    }
}
