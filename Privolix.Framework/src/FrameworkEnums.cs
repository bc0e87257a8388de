namespace Privolix.Framework
{
    /// <summary>
    /// What a client asks the server for when it requests an interaction key.
    /// </summary>
    public enum InteractionRequestType
    {
        /// <summary>
        /// Asks for newer versions of products.
        /// </summary>
        CheckForUpdates,

        /// <summary>
        /// Fetches update information and packets.
        /// </summary>
        DownloadUpdates
    }

    /// <summary>
    /// Why the server declined an interaction. A one-byte server reply holds one of these codes.
    /// </summary>
    public enum InteractionDeclined
    {
        /// <summary>
        /// The server sent no data back.
        /// </summary>
        NoDataReturned,

        /// <summary>
        /// The server could not read the request.
        /// </summary>
        InvalidRequest,

        /// <summary>
        /// The interaction key is unknown or has expired.
        /// </summary>
        InvalidInteractionKey
    }

    /// <summary>
    /// Kind of a message a user posts.
    /// </summary>
    public enum UserMessageTypes
    {
        /// <summary>
        /// A suggestion from the user.
        /// </summary>
        Suggestion
    }
}
