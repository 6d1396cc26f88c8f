namespace Bravarel.Client.Exceptions
{
    /// <summary>
    /// The API answered 404 for the requested address.
    /// </summary>
    public class NotFoundException : Exception
    {
        public string Url { get; }

        public NotFoundException(string url) : base($"{url} was not found.")
        {
            Url = url;
        }
    }
}
