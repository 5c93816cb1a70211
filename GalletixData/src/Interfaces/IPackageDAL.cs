/*
 * Contract for the id and name list of packages.
 */
using Galletix.Entities;
using System.Collections.Generic;

namespace Galletix.Data.Interfaces
{
    public interface IPackageDAL
    {
        List<PackageForUserEdit> GetAllPackagesForUserEdit();
    }
}
