using System.Text;

namespace Shared
{
    public static class SHA256
    {
        /// <summary>
        /// The SHA-256 of the text's ASCII bytes, as lower-case hex.
        /// </summary>
        public static string GetAsciiHash(string text)
        {
            using (var sha = System.Security.Cryptography.SHA256.Create())
            {
                var hex = new StringBuilder(64);
                foreach (byte b in sha.ComputeHash(Encoding.ASCII.GetBytes(text ?? "")))
                    hex.Append(b.ToString("x2"));
                return hex.ToString();
            }
        }
    }
}
