namespace AsyncSocket
{
    /// <summary>
    /// Takes no arguments and returns nothing; internal to this assembly.
    /// </summary>
    internal delegate void TaskTimerDelegate();
}
