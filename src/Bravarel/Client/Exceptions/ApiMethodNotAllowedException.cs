namespace Bravarel.Client.Exceptions
{
    /// <summary>
    /// The API answered 405: the action does not accept the HTTP method that was sent.
    /// </summary>
    public class ApiMethodNotAllowedException : Exception
    {
        public HttpMethod HttpMethod { get; }

        public ApiMethodNotAllowedException(HttpMethod httpMethod) : base($"The method {httpMethod} is not allowed.")
        {
            HttpMethod = httpMethod;
        }
    }
}
