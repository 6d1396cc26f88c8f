using Stripe;

namespace Bravarel.Client.Controllers
{
    /// <summary>
    /// Token-authenticated get, create, update and list for a Stripe entity passed through the
    /// API; the list is a plain List.
    /// </summary>
    public interface IControllerCRULStripe<TResponse> :
        IControllerAuthGet<TResponse>,
        IControllerAuthListStripe<TResponse>,
        IControllerAuthCreate<TResponse>,
        IControllerAuthUpdate<TResponse>
        where TResponse : StripeEntity, IHasId
    {
    }
}
