/*
 * Knowledge milestone lookup whose ID is redeclared with new as a string.
 */
using Bravarel.Data.Meta;

namespace Bravarel.Client.Model.Meta
{
    public class KnowledgeMilestone : Bravarel.Data.Meta.KnowledgeMilestone
    {
        public new string ID { get; set; }
    }
}
