using System.IO;

namespace Alvovio.Diag.Framework
{
    public static class ShStream
    {
        const long DefaultChunkSize = 4096;

        public static void CopyTo(this Stream from, Stream to)
        {
            //Can we read from source stream and can we write into to stream?
            if ((from.CanRead == false) || (to.CanWrite == false))
            {
                return; // As we use extension method so do nothing here
            }

            // Allocate the byte array that stores the chunk of data.
            // Keeping the fixed upper bound - 4K, for optimized memory usage.
            byte[] chunk = (from.CanSeek && from.Length < DefaultChunkSize) ? new byte[from.Length] : new byte[DefaultChunkSize];

            // Read and write the stream in chunks (call them 'Chunk')
            int len;
            while ((len = from.Read(chunk, 0, chunk.Length)) > 0)
            {
                to.Write(chunk, 0, len);
            }
        }
    }
}
