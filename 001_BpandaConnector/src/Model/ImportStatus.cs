namespace SOLNONEX.Innovator.Plugins.BpandaConnector.Model
{
    /// <summary>
    /// Status of an <see cref="ImportResult"/> as the Bpanda page reads it
    /// </summary>
    internal enum ImportStatus
    {
        /// <summary>
        /// Members take the implicit values 0, 1 and 2 in this order.
        /// </summary>
        SUCCESS,
        ERROR,
        CANCEL
    }
}
