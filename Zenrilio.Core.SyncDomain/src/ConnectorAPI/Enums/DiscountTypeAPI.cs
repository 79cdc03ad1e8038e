namespace Zenrilio.ConnectorAPI.Enums
{
    /// <summary>
    /// Kind of a customer discount read from the ERP.
    /// </summary>
    public enum DiscountTypeAPI
    {
        TransactionDiscount = 0,
    }
}
