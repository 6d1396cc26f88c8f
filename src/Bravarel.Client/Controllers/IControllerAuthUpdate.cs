/*
 * Contract for updating a StripeEntity that implements IHasId, given a JWT.
 */
using System.Threading.Tasks;
using Stripe;

namespace Bravarel.Client.Controllers
{
    public interface IControllerAuthUpdate<TResponse> where TResponse : StripeEntity, IHasId
    {
        Task<TResponse> Update(TResponse model, string jwtToken);
    }
}
