namespace Director.Scripts
{
    /// <summary>
    /// An action whose completion an Accion_Seguimiento can wrap: the tracing action checks the
    /// condition and, on a match, takes the action's observer.
    /// </summary>
    public interface IInterceptable
    {
        /// <summary>
        /// True when the action refers to the given name, e.g. its avatar or object.
        /// </summary>
        bool EvaluateCondition(string condition);

        /// <summary>
        /// Hands the current observer to traceAction and reports to traceAction instead.
        /// </summary>
        void InterceptObserver(Accion_Seguimiento traceAction);
    }
}
