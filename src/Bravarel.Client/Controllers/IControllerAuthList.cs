/*
 * Two list contracts taking a JWT: one returns a PagedResult and the Stripe variant a plain List.
 * Both accept any class.
 */
using Bravarel.Client.Model;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Bravarel.Client.Controllers
{
    public interface IControllerAuthList<TResponse> where TResponse : class
    {
        Task<PagedResult<TResponse>> List(string jwtToken);
    }

    public interface  IControllerAuthListStripe<TResponse> where TResponse : class
    {
        Task<List<TResponse>> List(string jwtToken);
    }
}
