using Stripe;

namespace Bravarel.Client.Controllers
{
    /// <summary>
    /// IControllerCRULStripe plus a token-authenticated delete by id.
    /// </summary>
    public interface IControllerCRUDLStripe<TResponse> :
        IControllerCRULStripe<TResponse>,
        IControllerAuthDelete<TResponse>
        where TResponse : StripeEntity, IHasId
    {
    }
}
