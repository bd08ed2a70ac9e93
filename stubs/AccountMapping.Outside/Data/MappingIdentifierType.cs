// Stands in for Data.MappingIdentifierType of the maker's outside contracts, which can't be had.
namespace Data
{
    /// <summary>
    /// The kinds of identifier a trial balance column can be mapped through.
    /// </summary>
    public enum MappingIdentifierType
    {
        Account,
        Entity,
        FinancialYear,
        FinancialPeriod,
        Currency
    }
}
