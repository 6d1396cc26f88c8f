/*
 * Enterprise help lookup whose ID is redeclared with new as a string.
 */
using Bravarel.Data.Customers;

namespace Bravarel.Client.Model.Meta
{
    public class EnterpriseHelp : Bravarel.Data.Customers.EnterpriseHelp
    {
        public new string ID { get; set; }
    }
}
