namespace Bravarel.Data.Web.User
{
    /// <summary>
    /// New account details for the signed-in user.
    /// </summary>
    public class UpdateAccountDetailsRequestModel
    {
        public string Name { get; set; }

        public string Email { get; set; }

        public string PhoneNumber { get; set; }
    }
}
