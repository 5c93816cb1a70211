/*
 * Contract for a period's purchases, split by whether a package is set, and for each store's
 * wholesale commission in that period.
 */
using Galletix.Entities;
using System.Collections.Generic;

namespace Galletix.Data.Interfaces
{
    public interface IPurchaseDAL
    {
        List<PurchasesForPatronBonus> GetPurchasesForPatronBonus(int commissionPeriodId);
        List<PurchasesForRetirementBonus> GetPurchasesForRetirementBonus(int commissionPeriodId);
        List<RecalculationCommissionWholesale> GetRecalculationCommissionWholesale(int commissionPeriodId);
    }
}
