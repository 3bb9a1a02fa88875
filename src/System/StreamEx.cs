using System.IO;

namespace System
{
    public static class StreamEx
    {
        /// <summary>
        /// Reads the stream to its end.
        /// </summary>
        public static byte[] GetBytes(this Stream stream)
        {
            using (var memory = new MemoryStream())
            {
                stream.CopyTo(memory);
                return memory.ToArray();
            }
        }
    }
}
