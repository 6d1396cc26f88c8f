/*
 * Contact help lookup whose ID is redeclared with new as a string.
 */
using Bravarel.Data.Meta;

namespace Bravarel.Client.Model.Meta
{
    public class ContactHelp : Bravarel.Data.Meta.ContactHelp
    {
        public new string ID { get; set; }
    }
}
