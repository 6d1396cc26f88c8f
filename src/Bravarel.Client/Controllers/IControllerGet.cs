/*
 * Tokenless get-by-id contracts. The Stripe variant drops the StripeEntity and IHasId constraint
 * and accepts any class.
 */
using Stripe;
using System.Threading.Tasks;

namespace Bravarel.Client.Controllers
{
    public interface IControllerGet<TResponse> where TResponse : StripeEntity, IHasId
    {
        Task<TResponse> Get(string id);
    }

    public interface  IControllerGetStripe<TResponse> where TResponse : class
    {
        Task<TResponse> Get(string id);
    }
}
