/*
 * Builds the JSON bodies for ERP requests. Each of the six classes pairs "company_id" with a job
 * key, either "job_id" or "job_origin_id", and a payload under "updates", "job_cost" or
 * "cost_code". Values are set once through the constructor and exposed through get-only
 * properties, so a body cannot change after it is built. Opt-in serialization writes only the
 * three tagged properties. The type parameters let the caller choose each value's JSON form: for
 * example, ErpSyncRequestOptions<long, long, int[]>(5, 9, new[] { 1 }) is written as
 * {"company_id":5,"job_id":9,"updates":[1]}.
 */
using Newtonsoft.Json;

namespace Veldalin.Api.Models
{
    /// <summary>
    /// ERP sync body: {"company_id", "job_id", "updates"}.
    /// </summary>
    [JsonObject(MemberSerialization.OptIn)]
    public class ErpSyncRequestOptions<TCompanyId, TJobId, TItems>
    {
        /// <summary>
        /// Stores the arguments as given, with no checks, so a null reference argument stays null
        /// in the body.
        /// </summary>
        public ErpSyncRequestOptions(TCompanyId companyId, TJobId jobId, TItems updates)
        {
            CompanyId = companyId;
            JobId = jobId;
            Updates = updates;
        }

        /// <summary>
        /// Get-only, yet still written out, since Newtonsoft reads the getter when serializing.
        /// </summary>
        [JsonProperty("company_id")]
        public TCompanyId CompanyId { get; }

        [JsonProperty("job_id")]
        public TJobId JobId { get; }

        /// <summary>
        /// Whatever TItems is, a collection or a single object, is written as it is under
        /// "updates".
        /// </summary>
        [JsonProperty("updates")]
        public TItems Updates { get; }
    }

    /// <summary>
    /// ERP sync body with the job named by its origin id: {"company_id", "job_origin_id", "updates"}.
    /// </summary>
    [JsonObject(MemberSerialization.OptIn)]
    public class ErpOriginSyncRequestOptions<TCompanyId, TJobOriginId, TItems>
    {
        /// <summary>
        /// Same as the job_id form, except that the job is named by its origin id, so this body
        /// never carries "job_id".
        /// </summary>
        public ErpOriginSyncRequestOptions(TCompanyId companyId, TJobOriginId jobOriginId, TItems updates)
        {
            CompanyId = companyId;
            JobOriginId = jobOriginId;
            Updates = updates;
        }

        [JsonProperty("company_id")]
        public TCompanyId CompanyId { get; }

        [JsonProperty("job_origin_id")]
        public TJobOriginId JobOriginId { get; }

        [JsonProperty("updates")]
        public TItems Updates { get; }
    }

    /// <summary>
    /// ERP job cost body: {"company_id", "job_id", "job_cost"}.
    /// </summary>
    [JsonObject(MemberSerialization.OptIn)]
    public class ErpJobCostRequestOptions<TCompanyId, TJobId, TJobCost>
    {
        /// <summary>
        /// Takes one job cost payload, written under the key "job_cost".
        /// </summary>
        public ErpJobCostRequestOptions(TCompanyId companyId, TJobId jobId, TJobCost jobCost)
        {
            CompanyId = companyId;
            JobId = jobId;
            JobCost = jobCost;
        }

        [JsonProperty("company_id")]
        public TCompanyId CompanyId { get; }

        [JsonProperty("job_id")]
        public TJobId JobId { get; }

        [JsonProperty("job_cost")]
        public TJobCost JobCost { get; }
    }

    /// <summary>
    /// ERP job cost body with the job named by its origin id: {"company_id", "job_origin_id", "job_cost"}.
    /// </summary>
    [JsonObject(MemberSerialization.OptIn)]
    public class ErpJobCostOriginRequestOptions<TCompanyId, TJobOriginId, TJobCost>
    {
        /// <summary>
        /// Origin-id counterpart of the job cost body; the three arguments map one to one onto the
        /// three keys.
        /// </summary>
        public ErpJobCostOriginRequestOptions(TCompanyId companyId, TJobOriginId jobOriginId, TJobCost jobCost)
        {
            CompanyId = companyId;
            JobOriginId = jobOriginId;
            JobCost = jobCost;
        }

        [JsonProperty("company_id")]
        public TCompanyId CompanyId { get; }

        [JsonProperty("job_origin_id")]
        public TJobOriginId JobOriginId { get; }

        [JsonProperty("job_cost")]
        public TJobCost JobCost { get; }
    }

    /// <summary>
    /// ERP cost code body: {"company_id", "job_id", "cost_code"}.
    /// </summary>
    [JsonObject(MemberSerialization.OptIn)]
    public class ErpCostCodeCreateRequestOptions<TCompanyId, TJobId, TCostCode>
    {
        /// <summary>
        /// Carries one cost code for the job named by job_id.
        /// </summary>
        public ErpCostCodeCreateRequestOptions(TCompanyId companyId, TJobId jobId, TCostCode costCode)
        {
            CompanyId = companyId;
            JobId = jobId;
            CostCode = costCode;
        }

        [JsonProperty("company_id")]
        public TCompanyId CompanyId { get; }

        [JsonProperty("job_id")]
        public TJobId JobId { get; }

        [JsonProperty("cost_code")]
        public TCostCode CostCode { get; }
    }

    /// <summary>
    /// ERP cost code body with the job named by its origin id: {"company_id", "job_origin_id", "cost_code"}.
    /// </summary>
    [JsonObject(MemberSerialization.OptIn)]
    public class ErpCostCodeOriginCreateRequestOptions<TCompanyId, TJobOriginId, TCostCode>
    {
        /// <summary>
        /// Origin-id counterpart of the cost code body; only the job key differs.
        /// </summary>
        public ErpCostCodeOriginCreateRequestOptions(TCompanyId companyId, TJobOriginId jobOriginId, TCostCode costCode)
        {
            CompanyId = companyId;
            JobOriginId = jobOriginId;
            CostCode = costCode;
        }

        [JsonProperty("company_id")]
        public TCompanyId CompanyId { get; }

        [JsonProperty("job_origin_id")]
        public TJobOriginId JobOriginId { get; }

        [JsonProperty("cost_code")]
        public TCostCode CostCode { get; }
    }
}
