/*
 * Developer count lookup whose ID is redeclared with new as a string.
 */
using Bravarel.Data.Meta;

namespace Bravarel.Client.Model.Meta
{
    public class DeveloperCount : Bravarel.Data.Meta.DeveloperCount
    {
        public new string ID { get; set; }
    }
}
