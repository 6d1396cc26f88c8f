/*
 * Pairs a customer with the anonymous identity of the reporting user, both as plain settable
 * references.
 */
using Bravarel.Client.Model.Customers;
using Bravarel.Client.Model.User;


namespace Bravarel.Client.Data.Incidents
{
    public class ProblemDescription
    {
        public Customer Customer { get; set; }
        public AnonymousIdentity User { get; set; }
    }

}
