namespace Bravarel.Data.Web.Customers
{
    /// <summary>
    /// Partial update of a user's knowledge milestone: the milestone record's encrypted ID and its
    /// new completion value.
    /// </summary>
    public class UserKnowledgeMilestoneUpdate
    {
        public string ID { get; set; }

        public int? Completed { get; set; }
    }
}
