/*
 * Tokenless update contract for a StripeEntity implementing IHasId.
 */
using System.Threading.Tasks;
using Stripe;

namespace Bravarel.Client.Controllers
{
    public interface IControllerUpdate<TResponse> where TResponse : StripeEntity, IHasId
    {
        Task<TResponse> Update(TResponse model);
    }
}
