namespace SOLNONEX.Innovator.Plugins.BPMNImport.Model
{
    /// <summary>
    /// Outcome of a login attempt; Message explains a failure.
    /// </summary>
    class LoginResult
    {
        /// <summary>
        /// Gets or sets a value indicating whether the login attempt was successful
        /// </summary>
        public bool Success { get; set; }
        /// <summary>
        /// Gets or sets the reason why the login was not successful
        /// </summary>
        public string Message { get; set; }
    }
}
