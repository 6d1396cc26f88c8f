/*
 * Exposes the analyst level with a string ID that hides the data class's short? ID.
 */
using Bravarel.Data.Analysis;

namespace Bravarel.Client.Model.Meta
{
    public class AnalystLevel : Bravarel.Data.Analysis.AnalystLevel
    {
        public new string ID { get; set; }
    }
}
