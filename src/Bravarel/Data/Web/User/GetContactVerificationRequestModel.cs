namespace Bravarel.Data.Web.User
{
    /// <summary>
    /// Contact values whose verification state the caller asks about; any may be left null.
    /// </summary>
    public class GetContactVerificationRequestModel
    {
        public string Email { get; set; }

        public string PhoneNumber { get; set; }

        public string TextNumber { get; set; }
    }
}
