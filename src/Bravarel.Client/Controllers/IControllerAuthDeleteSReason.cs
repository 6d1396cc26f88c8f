/*
 * Delete-with-reason contract taking a JWT that returns the entity wrapped in a
 * StatisticsContainer.
 */
using Bravarel.Client.Model;
using Stripe;
using System.Threading.Tasks;

namespace Bravarel.Client.Controllers
{
    public interface IControllerAuthDeleteSReason<TResponse> where TResponse : StripeEntity, IHasId
    {
        Task<StatisticsContainer<TResponse>> Delete(string jwtToken, string id, string reason);
    }
}
