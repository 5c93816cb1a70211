/*
 * Returns the package list used when editing a user, read unchanged from the package data layer.
 */
using Galletix.Data.Interfaces;
using Galletix.Entities;
using System.Collections.Generic;

namespace Galletix.Domain
{
    public class PackageManager
    {
        private readonly IPackageDAL _packageDAL;

        public PackageManager(IPackageDAL packageDAL)
        {
            _packageDAL = packageDAL;
        }

        public List<PackageForUserEdit> GetAllPackagesForUserEdit()
        {
            return _packageDAL.GetAllPackagesForUserEdit();
        }
    }
}
