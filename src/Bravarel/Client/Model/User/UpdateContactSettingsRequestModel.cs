/*
 * Contact-settings update request that adds a string TimezoneID to the web model's fields.
 */
using Bravarel.Data.Web.User;

namespace Bravarel.Client.Model.User
{
    public class UpdateContactSettingsRequestModel : Bravarel.Data.Web.User.UpdateContactSettingsRequestModel
    {
        public string TimezoneID { get; set; }
    }
}
