/*
 * Contract for reading the id of the active commission period.
 */
namespace Galletix.Data.Interfaces
{
    public interface IComissionPeriodDAL
    {
        int GetCommissionPeriodActive();
    }
}
