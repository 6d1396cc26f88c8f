/*
 * Contract for creating a StripeEntity that implements IHasId, given a JWT.
 */
using Stripe;
using System.Threading.Tasks;

namespace Bravarel.Client.Controllers
{
    public interface IControllerAuthCreate<TResponse> where TResponse : StripeEntity, IHasId
    {
        Task<TResponse> Create(TResponse model, string jwtToken);
    }
}
