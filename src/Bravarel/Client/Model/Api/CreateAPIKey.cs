namespace Bravarel.Client.Model.Api
{
    /// <summary>
    /// Asks for a new API key for an application in an environment, both given by name.
    /// </summary>
    public class CreateAPIKey
    {
        public string ApplicationName { get; set; }

        public string EnvironmentName { get; set; }
    }
}
