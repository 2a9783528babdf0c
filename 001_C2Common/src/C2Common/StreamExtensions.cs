/*
 * Copies bytes between streams and files in fixed-size chunks, each loop reading until Read
 * returns 0. Copies start at the source's current position, and no method rewinds either stream
 * afterwards.
 */
using System.IO;

namespace C2Common
{
    public static class StreamExtensions
    {
        /// <summary>
        /// Appends the file's bytes to the stream at its current position, 1024 bytes at a time.
        /// The stream is neither flushed nor rewound.
        /// </summary>
        public static void ReadFromFile(this Stream stream, string strFilePath)
        {
            using (FileStream fileStream = new FileStream(strFilePath, FileMode.Open, FileAccess.Read))
            {
                byte[] buffer = new byte[1024];
                int iRead = fileStream.Read(buffer, 0, 1024);
                while (iRead > 0)
                {
                    stream.Write(buffer, 0, iRead);
                    iRead = fileStream.Read(buffer, 0, 1024);
                }
            }
        }

        /// <summary>
        /// Creates or overwrites the file with the rest of the stream, read iChunkSize bytes at a
        /// time. A chunk size of 0 reads nothing and leaves an empty file; a negative one fails
        /// when the buffer is allocated.
        /// </summary>
        public static void WriteToFile(this Stream stream, string strFilePath, int iChunkSize)
        {
            using (FileStream fileStream = new FileStream(strFilePath, FileMode.Create, FileAccess.ReadWrite))
            {
                byte[] buffer = new byte[iChunkSize];
                int iRead = stream.Read(buffer, 0, iChunkSize);
                while (iRead > 0)
                {
                    fileStream.Write(buffer, 0, iRead);
                    iRead = stream.Read(buffer, 0, iChunkSize);
                }
                fileStream.Flush();
            }
        }

        public static void WriteToStream(this Stream streamSource, Stream streamTarget)
        {
            byte[] buffer = new byte[1024];
            int iRead = streamSource.Read(buffer, 0, 1024);
            while (iRead > 0)
            {
                streamTarget.Write(buffer, 0, iRead);
                iRead = streamSource.Read(buffer, 0, 1024);
            }
            // Only the target is flushed; the source is left at its end.
            streamTarget.Flush();
        }

        public static byte[] GetAsArray(this Stream streamSource)
        {
            // Both kinds give what lies from the current position to the end. Seekable streams are
            // sized from Length and read until full, as a read may return less than asked;
            // others are buffered through a MemoryStream.
            if (streamSource.CanSeek)
            {
                byte[] data = new byte[streamSource.Length - streamSource.Position];
                int iTotal = 0;
                int iRead = streamSource.Read(data, 0, data.Length);
                while (iRead > 0)
                {
                    iTotal += iRead;
                    // Once the array is full, the count asked for is 0, so Read returns 0 and the
                    // loop ends. If the stream ends early, the remaining bytes stay zero.
                    iRead = streamSource.Read(data, iTotal, data.Length - iTotal);
                }
                return data;
            }
            using (MemoryStream memoryStream = new MemoryStream())
            {
                WriteToStream(streamSource, memoryStream);
                return memoryStream.ToArray();
            }
        }
    }
}
