/*
 * Contract for deleting by id with a reason string, given a JWT.
 */
using Stripe;
using System.Threading.Tasks;

namespace Bravarel.Client.Controllers
{
    public interface IControllerAuthDeleteReason<TResponse> where TResponse : StripeEntity, IHasId
    {
        Task<TResponse> Delete(string jwtToken, string id, string reason);
    }
}
