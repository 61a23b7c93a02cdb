/*
 * Patches and saves an existing waste type by id: SetParameters stores the id and patch, and
 * DispatchAsync then loads the entity, applies the patch, validates it and saves. A missing entity
 * returns NotFound, and patch errors return a failure listing them. A validation failure throws. A
 * save that writes no rows returns NotModified.
 */
using FluentValidation;
using System.Collections.Generic;
using System.Net;
using Valtatia.WasteManagementSystem.Domain;
using Valtatia.Api.Common.Exceptions;
using Valtatia.Api.Common.ResultObject;
using Microsoft.AspNetCore.JsonPatch.SystemTextJson;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.DependencyInjection;

namespace Valtatia.WasteManagementSystem.Commands.V1
{
	public class UpdateWasteTypeCommand : Api.Common.CQRS.Commands.IDispatchableCommand
	{
		private readonly List<CommandResultError> _patchErrorResults;
		private readonly IValidator<WasteType> _wasteTypeUpdateValidator;
		private readonly WasteManagementSystemContext _dbContext;
		private JsonPatchDocument _jsonPatchDocument;
		private int _id;

		public UpdateWasteTypeCommand(WasteManagementSystemContext dbContext, [FromKeyedServices("WasteTypeUpdateValidator")] IValidator<WasteType> validator)
		{
			_dbContext = dbContext;
			_wasteTypeUpdateValidator = validator;
			_patchErrorResults = new List<CommandResultError>();
		}

		/// <summary>
		/// Must be called before DispatchAsync, which reads both stored values.
		/// </summary>
		public void SetParameters(int id, JsonPatchDocument jsonPatchDocument)
		{
			_jsonPatchDocument = jsonPatchDocument;
			_id = id;
		}

		public async Task<CommandResult> DispatchAsync()
		{
			var wasteType = await _dbContext.WasteTypes.FirstOrDefaultAsync(x => x.Id == _id);

			if (wasteType == null)
			{
				return CommandResult.Fail(new RequestError($"Waste Type with Id {_id} was not updated it was not found.", HttpStatusCode.NotFound));
			}

			// Patch errors go to the callback and are gathered into the list rather than thrown.
			// The entity is tracked by the context, so applied changes are what gets saved.
			_jsonPatchDocument.ApplyTo(wasteType, error => _patchErrorResults.Add(new PatchRequestError($"WasteTypeId {wasteType.Id} {error.ErrorMessage}")));

			if (_patchErrorResults.Count > 0)
			{
				return CommandResult.Fail(_patchErrorResults);
			}

			var result = await _wasteTypeUpdateValidator.ValidateAsync(wasteType);

			if (!result.IsValid)
			{
				// Unlike the not-found and patch-error paths, this failure is thrown rather than
				// returned as a result.
				throw ClientException.CreateWithValidationResult(result);
			}

			// SaveChangesAsync returns the number of rows written. Zero, as when the patch sets
			// values to what they already were, is reported as NotModified.
			return await _dbContext.SaveChangesAsync() > 0
				? CommandResult.Ok()
				: CommandResult.Fail(new RequestError($"Waste Type with Id {wasteType.Id} was not updated.", HttpStatusCode.NotModified));
		}
	}
}
