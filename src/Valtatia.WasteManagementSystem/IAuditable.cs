/*
 * Creator and last-updater names, each capped at 255 characters, with their timestamps. Only the
 * update time is nullable.
 */
using System.ComponentModel.DataAnnotations;

namespace Valtatia.WasteManagementSystem;

public interface IAuditable
{
	[MaxLength(255)]
	string CreatedBy
	{
		get;
		set;
	}

	DateTimeOffset CreatedOn
	{
		get;
		set;
	}

	[MaxLength(255)]
	string UpdatedBy
	{
		get;
		set;
	}

	DateTimeOffset? UpdatedOn
	{
		get;
		set;
	}
}
