using Bravarel.Data.Base.Attributes;

namespace Bravarel.Data.Customers
{
    /// <summary>
    /// A contact request for the enterprise offering, which also gives the size of the customer's
    /// development team.
    /// </summary>
    public class PublicEnterpriseContact : CustomerContact
    {
        [JsonEncrypt]
        public short? DeveloperCountID { get; set; }
    }
}
