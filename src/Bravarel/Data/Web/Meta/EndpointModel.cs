namespace Bravarel.Data.Web.Meta
{
    /// <summary>
    /// One endpoint of the API: its display name and route pattern.
    /// </summary>
    public class EndpointModel
    {
        public string DisplayName { get; set; }

        public string Route { get; set; }
    }
}
