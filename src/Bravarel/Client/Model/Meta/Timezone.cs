/*
 * Timezone lookup whose ID is redeclared with new as a string.
 */
using Bravarel.Data.Meta;

namespace Bravarel.Client.Model.Meta
{
    public class Timezone : Bravarel.Data.Meta.Timezone
    {
        public new string ID { get; set; }
    }
}
