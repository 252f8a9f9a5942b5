namespace GooglePlayGames.BasicApi
{

    /// Types of DataSource providing game information.  A developer may wish
    /// to load data from cache only if they are willing to accept data that
    /// may be arbitrarily out of date.
    public enum DataSource
    {
        /// Attempt to get the most recent data from the network, then fall
        /// back to the cache.
        ReadCacheOrNetwork,

        /// Attempt to get the most recent data from the network only.
        ReadNetworkOnly,
    }

}
