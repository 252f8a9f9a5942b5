/**
 * A definition of a callback which additionally accepts a callback to
 * update the progress of an operation.  This callback can optionally
 * return false when invokeAgain is passed as true to cancel the
 * operation or cancel the invokeAgain behavior.
 */

namespace GooglePlayGames
{
    /// <summary>
    /// The outcome comes back through callback, so the call itself returns nothing.
    /// </summary>
    internal delegate void ReportProgress(string id, double progress,
            System.Action<bool> callback);
}
