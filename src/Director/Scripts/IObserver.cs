namespace Director.Scripts
{
    /// <summary>
    /// Receives the completion of an action, animation or device sequence it is waiting on.
    /// </summary>
    public interface IObserver
    {
        /// <summary>
        /// Called once the observed work has finished.
        /// </summary>
        void Notify();
    }
}
