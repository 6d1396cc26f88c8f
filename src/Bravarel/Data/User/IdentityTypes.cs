namespace Bravarel.Data.User
{
    /// <summary>
    /// Kinds of identity; a user's JSON names its kind in the identityTypeEnum field, and the
    /// client picks the profile class to read it into from that. Member names travel as query
    /// values.
    /// </summary>
    public enum IdentityTypes
    {
        ID = 0,
        User = 1,
        Developer = 2,
        Analyst = 3,
        Sales = 4
    }
}
