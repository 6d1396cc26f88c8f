using System.Collections.Generic;

namespace Bravarel.Client.Model.Meta
{
    /// <summary>
    /// Describes which HTTP methods an endpoint allows and whether it accepts CORS preflight.
    /// </summary>
    public class HttpMethodMetadata
    {
        public HttpMethodMetadata(IReadOnlyList<string> httpMethods)
        {
            HttpMethods = httpMethods;
        }

        /// <summary>
        /// Gets a value indicating whether CORS preflight requests are accepted.
        /// </summary>
        public bool AcceptCorsPreflight { get; set; }

        /// <summary>
        /// Gets an <see cref="IEnumerable{T}"/> of HTTP methods permitted by the endpoint.
        /// </summary>
        public IReadOnlyList<string> HttpMethods { get; }
    }
}
