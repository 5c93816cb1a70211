/*
 * Lists every network period's id and name, ordered by id, with no filter or paging; an empty
 * table gives an empty list.
 */
using Galletix.Data.Interfaces;
using Galletix.Entities;
using System.Collections.Generic;

namespace Galletix.Data
{
    public class NetworkPeriodDAL : BaseDAL, INetworkPeriodDAL
    {
        public NetworkPeriodDAL(string connectionString) : base(connectionString) { }

        public List<NetworkPeriodForMLM> GetNetworkPeriodForMLM()
        {
            return Query<NetworkPeriodForMLM>("SELECT network_period_id, name FROM network_period ORDER BY network_period_id");
        }
    }
}
