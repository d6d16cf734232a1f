namespace AsyncSocket
{
    /// <summary>
    /// Takes no arguments and returns nothing; public, so other parts' callbacks convert to it.
    /// </summary>
    public delegate void TaskTimerDelegate();
}
