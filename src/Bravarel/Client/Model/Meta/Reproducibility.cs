/*
 * Reproducibility lookup whose ID is redeclared with new as a string.
 */
using Bravarel.Data.Meta;

namespace Bravarel.Client.Model.Meta
{
    public class Reproducibility : Bravarel.Data.Meta.Reproducibility
    {
        public new string ID { get; set; }
    }
}
