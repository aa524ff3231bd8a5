/// <summary>
/// The store-independent outcome of a purchase, which MGIAP maps from the billing response.
/// </summary>
public enum IAP_GENERIC_STATE
{
    failed,
    deferred,
    succeeded,
}
