/*
 * Tokenless contract deleting by id with a reason string.
 */
using Stripe;
using System.Threading.Tasks;

namespace Bravarel.Client.Controllers
{
    public interface IControllerDeleteReason<TResponse> where TResponse : StripeEntity, IHasId
    {
        Task<TResponse> Delete(string id, string reason);
    }
}
