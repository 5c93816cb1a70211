/*
 * Contract for the id and name list of network periods.
 */
using Galletix.Entities;
using System.Collections.Generic;

namespace Galletix.Data.Interfaces
{
    public interface INetworkPeriodDAL
    {
        List<NetworkPeriodForMLM> GetNetworkPeriodForMLM();
    }
}
