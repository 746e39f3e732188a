using System.Text;

namespace Ralvania.CloudStorage.Utilities
{
    /// <summary>
    /// Text to stored bytes and back, as UTF-8.
    /// </summary>
    public static class EncodingUtility
    {
        public static byte[] GetBytes(string text)
        {
            return Encoding.UTF8.GetBytes(text);
        }

        public static string GetString(byte[] bytes)
        {
            return Encoding.UTF8.GetString(bytes);
        }
    }
}
