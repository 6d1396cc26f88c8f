/*
 * Contract for fetching one entity by id with a JWT.
 */
using Stripe;
using System.Threading.Tasks;

namespace Bravarel.Client.Controllers
{
    public interface IControllerAuthGet<TResponse> where TResponse : StripeEntity, IHasId
    {
        Task<TResponse> Get(string jwtToken, string id);
    }
}
