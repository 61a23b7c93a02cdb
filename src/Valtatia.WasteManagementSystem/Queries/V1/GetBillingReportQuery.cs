/*
 * Builds billing report rows for processed, active waste items that belong to billable tenants
 * within a whole-day date range. SetParameters stores the range bounds in fields and must be
 * called before DispatchAsync. DispatchAsync runs raw SQL over the context's underlying connection
 * through a SqlDataAdapter and converts each returned DataRow into a response row.
 */
using Valtatia.WasteManagementSystem.CQRS.Queries;
using Valtatia.WasteManagementSystem.Contracts.v1.Response;
using Microsoft.Data.SqlClient;
using Microsoft.EntityFrameworkCore;
using System.Data;

namespace Valtatia.WasteManagementSystem.Queries.V1
{
    public class GetBillingReportQuery : IDispatchableQuery<GetBillingReportResponse>
    {
        private readonly WasteManagementSystemContext dbContext;
        private DateTimeOffset _startDate;
        private DateTimeOffset _endDate;

        public GetBillingReportQuery(WasteManagementSystemContext dbContext)
        {
            this.dbContext = dbContext;
        }

        /// <summary>
        /// Start becomes midnight of its day and end becomes midnight of the day after, giving a
        /// half-open range that includes the whole end day. For example, 3 Jan 15:00 to 5 Jan 09:00
        /// selects times from 3 Jan 00:00 up to, but not including, 6 Jan 00:00.
        /// </summary>
        public void SetParameters(DateTime startDate, DateTime endDate)
        {
            _startDate = startDate.Date;
            _endDate = endDate.Date.AddDays(1);
        }

        public async Task<GetBillingReportResponse> DispatchAsync()
        {
            // The cast succeeds only when the context uses the SQL Server provider.
            SqlConnection connection = (SqlConnection)dbContext.Database.GetDbConnection();

            // COALESCE turns a missing load count into 1, so the int cast below never meets
            // DBNull.
            string query = @"SELECT 
                        WI.ProcessedTime, T.Name AS TenantName, T.ClientCode AS ClientCode, T.LeaseCode AS LeaseCode, WT.Name AS WasteTypeName, 
                        COALESCE(WI.NumberOfLoads, 1) AS NumberOfLoads, 
                        WI.RecordedWeight, WT.StandardCharge, WI.DisposalCharge 
                    FROM Tenants T
                    INNER JOIN WasteItems WI ON WI.TenantId = T.Id
                    INNER JOIN WasteTypes WT ON WI.WasteTypeId=  WT.Id
                    WHERE WI.ProcessedTime IS NOT NULL
                    AND WI.Active = 1
                    AND T.Billable = 1
                    AND WI.ProcessedTime >= @startDate
                    AND WI.ProcessedTime < @endDate";

            SqlDataAdapter dataAdapter = new SqlDataAdapter(query, connection);
            dataAdapter.SelectCommand.Parameters.AddWithValue("@startDate", _startDate);
            dataAdapter.SelectCommand.Parameters.AddWithValue("@endDate", _endDate);

            DataSet dataSet = new DataSet();
            dataAdapter.Fill(dataSet);

            var rows = new List<GetBillingReportResponse.BillingReportRow>();
            foreach (DataRow row in dataSet.Tables[0].Rows)
            {
                // Only ClientCode, LeaseCode and RecordedWeight are checked for DBNull. The other
                // casts throw if their column holds null or a different SQL type.
                rows.Add(new GetBillingReportResponse.BillingReportRow
                {
                    ProcessedTime = (DateTimeOffset)row["ProcessedTime"],
                    TenantName = (string)row["TenantName"],
                    ClientCode = row.IsNull("ClientCode") ? null : (string)row["ClientCode"],
                    LeaseCode = row.IsNull("LeaseCode") ? null : (string)row["LeaseCode"],
                    WasteType = (string)row["WasteTypeName"],
                    NumberOfLoads = (int)row["NumberOfLoads"],
                    RecordedWeight = row["RecordedWeight"] != DBNull.Value ? (decimal)row["RecordedWeight"] : null,
                    StandardCharge = (decimal)row["StandardCharge"],
                    DisposalCharge = (decimal)row["DisposalCharge"]
                });
            }

            return new GetBillingReportResponse
            {
                Rows = rows.ToArray()
            };
        }

    }
}
