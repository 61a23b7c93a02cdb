/*
 * Numbers each permission a user can hold. The values start at 1, so a default value of 0 matches
 * no permission.
 */
namespace Valtatia.WasteManagementSystem.Contracts.v1.DataTypes;

public enum PermissionsEnum
{
    CanAdministerUsers = 1,
    CanAdministerWasteTypes = 2,
    CanAdministerBinColours = 3,
    CanAdministerWasteBins = 4,
    CanAdministerTenants = 5,
    CanAdministerForklifts = 6,
    CanRunReports = 7,
    CanOperateForklift = 8,
    CanEditWasteItems = 9,
}
