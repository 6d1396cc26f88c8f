using Bravarel.Data.Web.User;
using System.ComponentModel.DataAnnotations;

namespace Bravarel.Client.Model.User
{
    /// <summary>
    /// Extends the web analyst-creation model with a Required AnalystLevelID, so a null or empty
    /// level fails validation.
    /// </summary>
    public class CreateAnalystModel : Bravarel.Data.Web.User.CreateAnalystModel
    {
        [Required]
        public string AnalystLevelID { get; set; }
    }
}
