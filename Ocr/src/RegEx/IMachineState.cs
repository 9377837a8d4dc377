namespace Ocr.RegEx
{
    /// <summary>
    /// A state of a token machine. Each machine knows its own state type; callers only hand states
    /// back to the machine that made them, or use them as dictionary keys.
    /// </summary>
    public interface IMachineState
    {
    }
}
