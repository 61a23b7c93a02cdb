/*
 * Validates a waste bin before it is saved, combining required-field checks with database queries
 * through the injected context. Its RFID tag must not clash with any active bin or forklift, its
 * short code must be unique among bins, and any tenant and bin colour it names must exist. The
 * bin-tag and short-code checks exclude the bin's own Id, so an update can keep its current
 * values.
 */
namespace Valtatia.WasteManagementSystem.Validators;

using Valtatia.Api.Common.ResultObject;
using Valtatia.WasteManagementSystem.Domain;
using FluentValidation;
using Microsoft.EntityFrameworkCore;

public class WasteBinValidator : ValtatiaValidatorBase<WasteBin>
{
    public WasteBinValidator(WasteManagementSystemContext dbContext)
    {
        RuleFor(x => x.BinColourId)
            .NotNull().WithMessage("You must provide a Bin Colour.");
        RuleFor(x => x.Rfid).NotEmpty().WithMessage("You must provide an RFID.");
        // Tags are compared as RFID matching compares them, ignoring case and colons; a missing
        // tag gets only the message above. The bin's own Id is excluded, so updates keep their
        // tag; only active bins count as clashes.
        RuleFor(x => x.Rfid)
            .MustAsync(async (rfid, _) => await dbContext.WasteBins
                .FirstOrDefaultAsync(b => b.Rfid != null && b.Rfid.ToUpper().Replace(":", "") == rfid.ToUpper().Replace(":", "") && b.Active == true && b.Id != ValidationContext.InstanceToValidate.Id) == null)
            .WithMessage("An active waste bin with that RFID already exists.")
            .When(x => x.Rfid is not null);
        // Bin and forklift Ids are separate, so no Id is excluded here, and inactive forklifts are
        // ignored, so a tag held only by an inactive forklift passes.
        RuleFor(x => x.Rfid)
            .MustAsync(async (rfid, _) => await dbContext.Forklifts
                .FirstOrDefaultAsync(f => f.Rfid != null && f.Rfid.ToUpper().Replace(":", "") == rfid.ToUpper().Replace(":", "") && f.Active == true) == null)
            .WithMessage("An active forklift with that RFID already exists.")
            .When(x => x.Rfid is not null);
        RuleFor(x => x.ShortCode).NotEmpty().WithMessage("You must provide a Short Code.");
        // ShortCode is compared exactly, without the case and colon folding used for tags, and
        // inactive bins count as clashes too.
        RuleFor(x => x.ShortCode)
            .MustAsync(async (shortCode, _) => await dbContext.WasteBins
                .FirstOrDefaultAsync(b => b.ShortCode == shortCode && b.Id != ValidationContext.InstanceToValidate.Id) == null)
            .WithMessage("Waste Bin ShortCode is not unique");

        RuleFor(x => x.TenantId)
            .MustAsync(async (tenantId, _) => await dbContext.Tenants.FirstOrDefaultAsync(x => x.Id == tenantId) != null)
            .WithMessage("Tenant does not exist.")
            .When(x => x.TenantId is not null);

        // A null colour is already reported by the NotNull rule, so this lookup runs only for a
        // supplied Id.
        RuleFor(x => x.BinColourId)
            .MustAsync(async (binColourId, _) => await dbContext.BinColours.FirstOrDefaultAsync(x => x.Id == binColourId) != null)
            .WithMessage("Bin Colour does not exist.")
            .When(x => x.BinColourId is not null);
    }
}
