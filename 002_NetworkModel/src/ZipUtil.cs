/*
 * Compresses and decompresses byte arrays in zlib format with Ionic.Zlib. It can do this in one
 * call, in 1024-byte chunks from a coroutine that yields a frame per chunk, or on a thread-pool
 * worker polled by a coroutine.
 */
using System.Collections;
using System.IO;
using System.Threading;

public class ZipUtil
{
    const int BufferSize = 1024;

    /// <summary>
    /// The compressor is disposed before ToArray so that its trailing data reaches outputStream;
    /// MemoryStream.ToArray still works even if that dispose closed the stream.
    /// </summary>
    public static byte[] Zip(byte[] bytes)
    {
        using (var outputStream = new MemoryStream())
        {
            using (var compressor = new global::Ionic.Zlib.ZlibStream(outputStream, global::Ionic.Zlib.CompressionMode.Compress, global::Ionic.Zlib.CompressionLevel.Default))
            {
                compressor.Write(bytes, 0, bytes.Length);
            }
            return outputStream.ToArray();
        }
    }

    /// <summary>
    /// Each 1024-byte chunk is written, flushed and followed by one yielded frame, so a 10240-byte
    /// input spreads over ten frames; onResult runs only after the compressor is disposed.
    /// </summary>
    static IEnumerator ZipAsyncInternal(byte[] bytes, System.Action<byte[]> onResult)
    {
        using (var inputStream = new MemoryStream(bytes))
        {
            using (var outputStream = new MemoryStream())
            {
                using (var compressor = new global::Ionic.Zlib.ZlibStream(outputStream, global::Ionic.Zlib.CompressionMode.Compress, global::Ionic.Zlib.CompressionLevel.Default))
                {
                    var dataBuffer = new byte[BufferSize];
                    var bufferSize = dataBuffer.Length;
                    int readBytes;
                    while ((readBytes = inputStream.Read(dataBuffer, 0, bufferSize)) > 0)
                    {
                        compressor.Write(dataBuffer, 0, readBytes);
                        compressor.Flush();
                        yield return null;
                    }
                }
                onResult.SafetyInvoke(outputStream.ToArray());
            }
        }
    }

    /// <summary>
    /// Decompresses by writing the compressed input into a Decompress-mode stream, which writes the
    /// inflated bytes into outputStream.
    /// </summary>
    public static byte[] UnZip(byte[] bytes)
    {
        using (var outputStream = new MemoryStream())
        {
            using (var compressor = new global::Ionic.Zlib.ZlibStream(outputStream, global::Ionic.Zlib.CompressionMode.Decompress, global::Ionic.Zlib.CompressionLevel.Default))
            {
                compressor.Write(bytes, 0, bytes.Length);
            }
            return outputStream.ToArray();
        }
    }

    /// <summary>
    /// Uses the same chunked, frame-per-chunk scheme as ZipAsyncInternal, but inflates instead.
    /// </summary>
    static IEnumerator UnZipAsyncInternal(byte[] bytes, System.Action<byte[]> onResult)
    {
        using (var inputStream = new MemoryStream(bytes))
        {
            using (var outputStream = new MemoryStream())
            {
                using (var compressor = new global::Ionic.Zlib.ZlibStream(outputStream, global::Ionic.Zlib.CompressionMode.Decompress, global::Ionic.Zlib.CompressionLevel.Default))
                {
                    var dataBuffer = new byte[BufferSize];
                    var bufferSize = dataBuffer.Length;
                    int readBytes;
                    while ((readBytes = inputStream.Read(dataBuffer, 0, bufferSize)) > 0)
                    {
                        compressor.Write(dataBuffer, 0, readBytes);
                        compressor.Flush();

                        yield return null;
                    }
                }
                onResult.SafetyInvoke(outputStream.ToArray());
            }
        }
    }

    /// <summary>
    /// Zip runs on a thread-pool thread, and onComplete is invoked there, not on the coroutine's
    /// thread. The coroutine only yields each frame until the worker clears loading, so the result
    /// arrives before the coroutine ends.
    /// </summary>
    public static IEnumerator ZipAsync(byte[] bytes, System.Action<byte[]> onComplete)
    {
        bool loading = true;
        ThreadPool.QueueUserWorkItem((object callBack) => 
        {
            var result = Zip(bytes);

            if (onComplete != null)
            {
                onComplete(result);
            }
            loading = false;
        });

        while (loading)
            yield return null;
    }

    /// <summary>
    /// Mirror of ZipAsync for UnZip, with the same worker-thread callback.
    /// </summary>
    public static IEnumerator UnZipAsync(byte[] bytes, System.Action<byte[]> onComplete)
    {
        bool loading = true;
        ThreadPool.QueueUserWorkItem((object callBack) =>
        {
            var result = UnZip(bytes);

            if (onComplete != null)
            {
                onComplete(result);
            }
            loading = false;
        });

        while (loading)
            yield return null;
    }
}
