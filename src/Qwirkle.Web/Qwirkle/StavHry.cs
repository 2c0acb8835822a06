namespace Qwirkle
{
    /// <summary>
    /// Stavy hry
    /// </summary>
    public enum StavHry
    {
        /// <summary>
        /// Zero is the default, so a new or deserialized game counts as not started. The states
        /// only move forward in this order.
        /// </summary>
        Nezahajena = 0,
        Soutezeni,
        Bezi,
        Ukoncena
    }
}
