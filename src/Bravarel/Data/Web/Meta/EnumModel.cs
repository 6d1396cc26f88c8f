namespace Bravarel.Data.Web.Meta
{
    /// <summary>
    /// One member of an enum offered as a reference list: its name and numeric value.
    /// </summary>
    public class EnumModel
    {
        public string Name { get; set; }

        public int Value { get; set; }
    }
}
