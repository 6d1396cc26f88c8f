/*
 * Contract for deleting one entity by id, given a JWT.
 */
using Stripe;
using System.Threading.Tasks;

namespace Bravarel.Client.Controllers
{
    public interface IControllerAuthDelete<TResponse> where TResponse : StripeEntity, IHasId
    {
        Task<TResponse> Delete(string jwtToken, string id);
    }
}
