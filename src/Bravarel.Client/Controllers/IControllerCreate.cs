/*
 * Tokenless create contract for a StripeEntity implementing IHasId.
 */
using Stripe;
using System.Threading.Tasks;

namespace Bravarel.Client.Controllers
{
    public interface IControllerCreate<TResponse> where TResponse : StripeEntity, IHasId
    {
        Task<TResponse> Create(TResponse model);
    }
}
