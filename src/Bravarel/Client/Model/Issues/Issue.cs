/*
 * Client issue type that adds nothing to the data-layer Issue it inherits.
 */
using Bravarel.Data.Base;

namespace Bravarel.Client.Model.Issues
{
    public class Issue : Bravarel.Data.Issues.Issue
    {
    }
}
