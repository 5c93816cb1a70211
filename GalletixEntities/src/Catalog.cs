/*
 * Id and name rows read by PackageDAL and NetworkPeriodDAL; Dapper fills them from the package_id,
 * network_period_id and name columns.
 */
namespace Galletix.Entities
{
    public class PackageForUserEdit
    {
        public int PackageId { get; set; }
        public string Name { get; set; }
    }

    public class NetworkPeriodForMLM
    {
        public int NetworkPeriodId { get; set; }
        public string Name { get; set; }
    }
}
