namespace Xt
{
    /// <summary>
    /// Represents an object that subscribes to events and can detach its handlers.
    /// </summary>
    public interface ISubscriber
    {
        /// <summary>
        /// Detaches the event handlers this object attached.
        /// </summary>
        void Unsubscribe();
    }
}
