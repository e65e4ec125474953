namespace GarteVel.Enums
{
    /// <summary>
    /// Partner kind sent to the partner ledger screen as "GenerateEnum": 0 customer, 1 supplier,
    /// 2 both (the ledger's customer_supplier selection).
    /// </summary>
    public enum GeneratePartner
    {
        Customer = 0,
        Vendor = 1,
        Both = 2
    }
}
