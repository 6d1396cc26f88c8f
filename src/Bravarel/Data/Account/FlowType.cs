/*
 * Flow kinds numbered as powers of two, from 1 to 8.
 */
namespace Bravarel.Data.Account
{
    public enum FlowType
    {
        UpdatePaymentMethod = 1,
        CancelSubscription = 2,
        UpdateSubscription = 4,
        ConfirmUpdateSubscription = 8,
    }
}
