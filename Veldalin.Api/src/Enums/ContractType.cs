namespace Veldalin.Api.Enums
{
    /// <summary>
    /// Kinds of contract whose change orders can be extracted.
    /// </summary>
    public enum ContractType
    {
        WorkOrderContract,
        PurchaseOrderContract,
        PrimeContract,
    }
}
