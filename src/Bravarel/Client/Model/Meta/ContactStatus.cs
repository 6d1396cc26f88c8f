/*
 * Contact status lookup whose ID is redeclared with new as a string.
 */
using Bravarel.Data.Meta;

namespace Bravarel.Client.Model.Meta
{
    public class ContactStatus : Bravarel.Data.Meta.ContactStatus
    {
        public new string ID { get; set; }
    }
}
