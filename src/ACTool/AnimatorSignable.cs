namespace ACTool
{
    /// <summary>
    /// Target of the ExitBehaviour state behaviours, told when an animator state finishes.
    /// </summary>
    public interface AnimatorSignable
    {
        void SignalAnimationComplete();
    }
}
