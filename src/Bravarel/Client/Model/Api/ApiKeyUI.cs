namespace Bravarel.Client.Model.Api
{
    /// <summary>
    /// An API key as listed for display: the application and environment names and the secret.
    /// </summary>
    public class ApiKeyUI
    {
        public string ApplicationName { get; set; }

        public string EnvironmentName { get; set; }

        public string Secret { get; set; }
    }
}
