namespace Bravarel.Data.Issues
{
    /// <summary>
    /// A work item recorded as a cause found by an analysis, in the customer's work item system.
    /// </summary>
    public class Issue
    {
        public string Title { get; set; }

        public string Url { get; set; }

        public WorkItemSystem? WorkItemSystem { get; set; }
    }
}
