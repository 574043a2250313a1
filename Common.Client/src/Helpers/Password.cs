using System.Security.Cryptography;

namespace Common.Client.Helpers
{
    public static class Password
    {
        private const string Characters = "ABCDEFGHIJKLMNOPQRSTUVWXYZabcdefghijklmnopqrstuvwxyz0123456789";

        /// <summary>
        /// Random letters and digits only, so the result is safe as an INI value.
        /// </summary>
        public static string Generate(int length)
        {
            return RandomNumberGenerator.GetString(Characters, length);
        }
    }
}
