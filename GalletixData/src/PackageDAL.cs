/*
 * Lists every package's id and name ordered by id, with no filter or paging; an empty table gives
 * an empty list.
 */
using Galletix.Data.Interfaces;
using Galletix.Entities;
using System.Collections.Generic;

namespace Galletix.Data
{
    public class PackageDAL : BaseDAL, IPackageDAL
    {
        public PackageDAL(string connectionString) : base(connectionString) { }

        public List<PackageForUserEdit> GetAllPackagesForUserEdit()
        {
            return Query<PackageForUserEdit>("SELECT package_id, name FROM package ORDER BY package_id");
        }
    }
}
