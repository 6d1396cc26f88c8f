/*
 * Tokenless delete-with-reason contract returning the entity inside a StatisticsContainer.
 */
using Bravarel.Client.Model;
using Stripe;
using System.Threading.Tasks;

namespace Bravarel.Client.Controllers
{
    public interface IControllerDeleteSReason<TResponse> where TResponse : StripeEntity, IHasId
    {
        Task<StatisticsContainer<TResponse>> Delete(string id, string reason);
    }
}
