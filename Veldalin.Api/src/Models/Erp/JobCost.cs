using System;
using System.Net.Http;
using System.Web;
using Newtonsoft.Json;
using Veldalin.Api.Wrappers;

namespace Veldalin.Api.Models.Erp
{
    /// <summary>
    /// Read
    /// </summary>
    public class JobCost
    {
        #region Fields

        /// <summary>
        /// The ID of the job cost. (integer)
        /// </summary>
        [JsonProperty("id")]
        public long Id { get; set; }

        /// <summary>
        /// Approved commitment changes for the job cost. (string)
        /// </summary>
        [JsonProperty("approved_commitment_changes")]
        public string ApprovedCommitmentChanges { get; set; }

        /// <summary>
        /// Approved estimate changes for the job cost. (string)
        /// </summary>
        [JsonProperty("approved_estimate_changes")]
        public string ApprovedEstimateChanges { get; set; }

        /// <summary>
        /// Approved estimate unit changes for the job cost. (string)
        /// </summary>
        [JsonProperty("approved_estimate_unit_changes")]
        public string ApprovedEstimateUnitChanges { get; set; }

        /// <summary>
        /// The amount paid to the commitment, invoices assigned to the commitment, and approved invoices for the commitment. (number)
        /// </summary>
        [JsonProperty("commitment_invoiced")]
        public string CommitmentInvoiced { get; set; }

        /// <summary>
        /// A unique identifier for the cost code. (string)
        /// </summary>
        [JsonProperty("cost_code_origin_id")]
        public string CostCodeOriginId { get; set; }

        /// <summary>
        /// The original estimate plus approved estimate changes. (number)
        /// </summary>
        [JsonProperty("estimate")]
        public string Estimate { get; set; }

        /// <summary>
        /// The original estimate units plus approved estimate unit changes. (number)
        /// </summary>
        [JsonProperty("estimate_units")]
        public string EstimateUnits { get; set; }

        /// <summary>
        /// The sum of job to date dollars / job to date units. (number)
        /// </summary>
        [JsonProperty("job_to_date_cost")]
        public string JobToDateCost { get; set; }

        /// <summary>
        /// The total amount paid to the commitment, invoices assigned to the commitment, and approved invoices for the commitment for the job to date. (number)
        /// </summary>
        [JsonProperty("job_to_date_dollars_paid")]
        public string JobToDateDollarsPaid { get; set; }

        /// <summary>
        /// The units specified for the commitment (entered manually or calculated by the system) and the units from all approved invoices assigned to the commitment for the job to date. (number)
        /// </summary>
        [JsonProperty("job_to_date_units")]
        public string JobToDateUnits { get; set; }

        /// <summary>
        /// The sum of month to date dollars / month to date units. (number)
        /// </summary>
        [JsonProperty("month_to_date_cost")]
        public string MonthToDateCost { get; set; }

        /// <summary>
        /// The total amount paid to the commitment, invoices assigned to the commitment, and approved invoices for the commitment for the previous calendar month. (number)
        /// </summary>
        [JsonProperty("month_to_date_dollars_paid")]
        public string MonthToDateDollarsPaid { get; set; }

        /// <summary>
        /// The units specified for the commitment (entered manually or calculated by the system) and the units from all approved invoices assigned to the commitment for the previous calendar month. (number)
        /// </summary>
        [JsonProperty("month_to_date_units")]
        public string MonthToDateUnits { get; set; }

        /// <summary>
        /// Original commitment for the job cost. (string)
        /// </summary>
        [JsonProperty("original_commitment")]
        public string OriginalCommitment { get; set; }

        /// <summary>
        /// Original estimate for the job cost. (string)
        /// </summary>
        [JsonProperty("original_estimate")]
        public string OriginalEstimate { get; set; }

        /// <summary>
        /// Original estimate units for the job cost. (string)
        /// </summary>
        [JsonProperty("original_estimate_units")]
        public string OriginalEstimateUnits { get; set; }

        /// <summary>
        /// The job to date cost/ revised commitment. (number)
        /// </summary>
        [JsonProperty("percentage_complete")]
        public string PercentageComplete { get; set; }

        /// <summary>
        /// The original commitment plus approved commitment changes. (number)
        /// </summary>
        [JsonProperty("revised_commitment")]
        public string RevisedCommitment { get; set; }

        /// <summary>
        /// If the cost code matches a standard cost category origin, this field holds the ID of that standard cost code origin. (string)
        /// </summary>
        [JsonProperty("standard_category_origin_id")]
        public string StandardCategoryOriginId { get; set; }

        /// <summary>
        /// Object version for optimistic locking used in optional purchase order (PO) sync. (integer)
        /// </summary>
        [JsonProperty("version")]
        public int Version { get; set; }

        #endregion Fields

        #region Public Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="JobCost" /> class.
        /// </summary>
        public JobCost()
        {
        }

        #endregion Public Constructors
    }
}
