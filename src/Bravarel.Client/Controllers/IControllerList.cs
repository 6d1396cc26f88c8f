/*
 * Three tokenless list contracts: a paged result, a plain list, and a plain list filtered by an
 * Active flag that defaults to true.
 */
using Bravarel.Client.Model;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Bravarel.Client.Controllers
{
    public interface IControllerList<TResponse> where TResponse : class
    {
        Task<PagedResult<TResponse>> List();
    }

    public interface  IControllerListStripe<TResponse> where TResponse : class
    {
        Task<List<TResponse>> List();
    }

    public interface  IControllerListActive<TResponse> where TResponse : class
    {
        Task<List<TResponse>> List(bool Active = true);
    }
}
