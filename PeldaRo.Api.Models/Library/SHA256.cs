/*
 * Hashes text by encoding it as UTF-8 and running the framework SHA-256 over the bytes. It returns
 * the 32-byte digest as 64 lowercase hex characters, two per byte. The class name shadows the
 * framework type, which is why that type is fully qualified.
 */
using System.Text;

namespace PeldaRo.Api.Models.Library
{
    public static class SHA256
    {
        private static Encoding encoding = Encoding.UTF8;

        public static string ToHash(string saltedText)
        {
            byte[] bytes = encoding.GetBytes(saltedText);
            byte[] hash = System.Security.Cryptography.SHA256.Create().ComputeHash(bytes);
            
            StringBuilder sb = new StringBuilder();
            for (int i = 0; i < hash.Length; i++)
            {
                sb.Append(hash[i].ToString("x2"));
            }

            return sb.ToString().ToLower();
        }
    }
}
