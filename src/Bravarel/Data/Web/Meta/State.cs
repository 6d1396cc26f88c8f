namespace Bravarel.Data.Web.Meta
{
    /// <summary>
    /// A state or province offered for billing addresses.
    /// </summary>
    public class State
    {
        public string Name { get; set; }

        public string Abbreviation { get; set; }
    }
}
