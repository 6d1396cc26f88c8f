/*
 * Tokenless contract deleting one entity by id.
 */
using Stripe;
using System.Threading.Tasks;

namespace Bravarel.Client.Controllers
{
    public interface IControllerDelete<TResponse> where TResponse : StripeEntity, IHasId
    {
        Task<TResponse> Delete(string id);
    }
}
