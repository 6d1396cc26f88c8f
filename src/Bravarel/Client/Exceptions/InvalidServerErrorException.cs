namespace Bravarel.Client.Exceptions
{
    /// <summary>
    /// The API answered 500; the message carries the body text it sent.
    /// </summary>
    public class InvalidServerErrorException : Exception
    {
        public string Url { get; }

        public InvalidServerErrorException(string url, string message) : base($"Server error from {url}: {message}")
        {
            Url = url;
        }
    }
}
