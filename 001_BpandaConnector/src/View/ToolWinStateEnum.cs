namespace SOLNONEX.Innovator.Plugins.BpandaConnector.View
{
    /// <summary>
    /// Connection state of the Bpanda page in the tool window
    /// </summary>
    public enum ToolWinStateEnum
    {
        /// <summary>
        /// First member, value 0, and the state a new tool window starts in.
        /// </summary>
        Disconnected,
        Connected
    }
}
