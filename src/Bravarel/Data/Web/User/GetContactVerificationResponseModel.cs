namespace Bravarel.Data.Web.User
{
    /// <summary>
    /// Which of the asked-about contact values have been verified.
    /// </summary>
    public class GetContactVerificationResponseModel
    {
        public bool EmailConfirmed { get; set; }

        public bool PhoneNumberConfirmed { get; set; }

        public bool TextConfirmed { get; set; }
    }
}
