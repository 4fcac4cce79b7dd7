public enum BillingStateID
{
    NotPreparedYet = 0,
    Ready = 1,
    Error = 2,
}
