namespace Bravarel.Client.Exceptions
{
    /// <summary>
    /// The API answered 204 where an entity was expected.
    /// </summary>
    public class NoContentException : Exception
    {
        public string Url { get; }

        public NoContentException(string url) : base($"No content was returned from {url}.")
        {
            Url = url;
        }
    }
}
