namespace Snippets.Facebook
{
    /// <summary>
    /// Authentication status
    /// </summary>
    public enum FacebookAuthenticationStatus
    {
        /// <summary>
        /// Facebook Authentication has not been used.
        /// </summary>
        Inactive,

        /// <summary>
        /// Facebook Authentication has not determined what to use.
        /// </summary>
        Undecided,
        
        /// <summary>
        /// Facebook Authentication needs full authentication.
        /// </summary>
        RequiresFullAuthentication,

        /// <summary>
        /// Facebook Authentication has pre-authenticated cached credentials.
        /// </summary>
        Authenticated
    }
}
