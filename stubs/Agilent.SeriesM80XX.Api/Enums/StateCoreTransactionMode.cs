// Stands in for the host API's Agilent.SeriesM80XX.Api.Enums.StateCoreTransactionMode (not served):
// what kind of transaction the state core is running. Normal is an ordinary property change.
namespace Agilent.SeriesM80XX.Api.Enums
{
    public enum StateCoreTransactionMode
    {
        Normal,
        LoadingFromIni,
        Loopback,
        Preview,
        TransactionValidation,
        Default_Values
    }
}
