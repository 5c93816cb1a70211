/*
 * Passes network-period data for MLM straight through from the network-period data layer, adding
 * no logic of its own.
 */
using Galletix.Data.Interfaces;
using Galletix.Entities;
using System.Collections.Generic;

namespace Galletix.Domain
{
    public class NetworkPeriodManager
    {
        private readonly INetworkPeriodDAL _networkPeriodDAL;

        public NetworkPeriodManager(INetworkPeriodDAL networkPeriodDAL)
        {
            _networkPeriodDAL = networkPeriodDAL;
        }

        public List<NetworkPeriodForMLM> GetNetworkPeriodForMLM()
        {
            return _networkPeriodDAL.GetNetworkPeriodForMLM();
        }
    }
}
