namespace Bravarel.Client.Exceptions
{
    /// <summary>
    /// The API answered 401 or 403: the caller's token is missing, invalid or lacks a role.
    /// </summary>
    public class UnauthorizedUrlAccessException : Exception
    {
        public string Url { get; }

        /// <summary>
        /// The roles that the address requires, where known.
        /// </summary>
        public IReadOnlyList<string> Roles { get; }

        public UnauthorizedUrlAccessException(string url, IEnumerable<string> roles = null)
            : base($"Access to {url} is not authorized{(roles?.Any() == true ? $" (roles: {string.Join(", ", roles)})" : string.Empty)}.")
        {
            Url = url;
            Roles = roles?.ToList() ?? new List<string>();
        }
    }
}
