namespace ZendeTix.Shared.Helper
{
    public static class Config
    {
        /// <summary>
        /// Prefix for file addresses; the server already gives whole addresses.
        /// </summary>
        public const string Base_API_URL = "";
    }
}
