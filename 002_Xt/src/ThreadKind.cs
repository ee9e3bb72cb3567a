namespace Xt
{
    /// <summary>
    /// Tells on which kind of thread an unhandled exception was raised.
    /// </summary>
    public enum ThreadKind
    {
        /// <summary>
        /// The UI (dispatcher) thread.
        /// </summary>
        UI,

        /// <summary>
        /// A background thread.
        /// </summary>
        Background
    }
}
