/*
 * Assigns a set of waste bins to one tenant and saves them together. SetParameters stores the
 * request and must be called before DispatchAsync. DispatchAsync loads the tenant and the listed
 * bins, and fails with 422 unless the tenant exists and every listed id matched a bin. It then
 * stamps each bin with the tenant and one shared issue time.
 */
using Valtatia.Api.Common.CQRS.Commands;
using Valtatia.Api.Common.ResultObject;
using Valtatia.WasteManagementSystem.Contracts.v1.Request;
using Microsoft.EntityFrameworkCore;
using System.Net;

namespace Valtatia.WasteManagementSystem.Commands.V1;
public class IssueWasteBinsCommand(WasteManagementSystemContext dbContext) : IDispatchableCommand
{
    private readonly WasteManagementSystemContext _dbContext = dbContext;

    private IssueWasteBinsRequest _request;
    public void SetParameters(IssueWasteBinsRequest request)
    {
        _request = request;
    }

    public async Task<CommandResult> DispatchAsync()
    {
        List<Domain.Tenant> tenants = _dbContext.Tenants.Where(t => t.Id == _request.TenantId).ToList();

        // Each matching bin is returned once, so a request that repeats an id makes the count
        // check below fail.
        List<Domain.WasteBin> wasteBins = _dbContext.WasteBins.Where(b => _request.WasteBinIds.Contains(b.Id)).ToList();

        // Read once, before the loop, so every bin issued by this request carries the same
        // timestamp.
        DateTimeOffset issuedTime = DateTimeOffset.Now;

        if (tenants.Count() != 1)
        {
            return CommandResult.Fail(new RequestError($"Tenant with Id {_request.TenantId} does not exist", HttpStatusCode.UnprocessableEntity));
        }

        //if the count of bins does not match the supplied ids

        if (wasteBins.Count() != _request.WasteBinIds.Count())
            return CommandResult.Fail(new RequestError($"Could not find all waste bins", HttpStatusCode.UnprocessableEntity));
        wasteBins.ForEach(b =>
        {
            b.TenantId = _request.TenantId;
            b.DateIssued = issuedTime;
           
        });
        return await _dbContext.SaveChangesAsync() > 0
              ? CommandResult.Ok()
              : CommandResult.Fail(new RequestError("Waste Type was not created.", HttpStatusCode.NotModified));

    }
}
