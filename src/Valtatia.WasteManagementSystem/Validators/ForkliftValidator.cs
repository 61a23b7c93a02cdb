namespace Valtatia.WasteManagementSystem.Validators;

using Valtatia.Api.Common.ResultObject;
using Valtatia.WasteManagementSystem.Domain;
using FluentValidation;
using Microsoft.EntityFrameworkCore;

/// <summary>
/// Checks a forklift against the database: its tenant must exist and its RFID must not be held by
/// any other active forklift or active bin.
/// </summary>
public class ForkliftValidator : ValtatiaValidatorBase<Forklift>
{
    public ForkliftValidator(WasteManagementSystemContext dbContext)
    {
        RuleFor(x => x.TenantId)
            .MustAsync(async (tenantId, _) => await dbContext.Tenants.FirstOrDefaultAsync(x => x.Id == tenantId) != null)
            .WithMessage("Tenant does not exist.");

        // Tags are compared as RFID matching compares them, ignoring case and colons. The
        // forklift's own Id is excluded, so re-saving it with an unchanged tag passes; inactive
        // forklifts may share a tag.
        RuleFor(x => x.Rfid)
            .MustAsync(async (rfid, _) => await dbContext.Forklifts
                .FirstOrDefaultAsync(f => f.Rfid != null && f.Rfid.ToUpper().Replace(":", "") == rfid.ToUpper().Replace(":", "") && f.Active == true && f.Id != ValidationContext.InstanceToValidate.Id) == null)
            .WithMessage("An active forklift with that RFID already exists");
        // Forklifts and bins share one RFID space, so a tag held by an active bin is refused as
        // well.
        RuleFor(x => x.Rfid)
            .MustAsync(async (rfid, _) => await dbContext.WasteBins
                .FirstOrDefaultAsync(b => b.Rfid != null && b.Rfid.ToUpper().Replace(":", "") == rfid.ToUpper().Replace(":", "") && b.Active == true) == null)
            .WithMessage("An active waste bin with that RFID already exists");
    }
}
