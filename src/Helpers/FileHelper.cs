using System.IO;

namespace Lanvenia.Forms.Helpers
{
    public static class FileHelper
    {
        /// <summary>
        /// Reads the whole stream, such as a photo, into bytes.
        /// </summary>
        public static byte[] ReadFully(Stream input)
        {
            using (var memory = new MemoryStream())
            {
                input.CopyTo(memory);
                return memory.ToArray();
            }
        }
    }
}
