/*
 * Reads the source in blocks of a fixed size, passes each block to a function and writes the
 * returned bytes to the target in the same order.
 */
using System;
using System.IO;

namespace Common.RSA
{
    /// <summary>
    /// 流的分块处理
    /// </summary>
    public static class StreamX
    {
        /// <summary>
        /// 从 source 每次读满 blockSize 字节（末块可以更短），经 func 处理后依次写入 target
        /// </summary>
        public static void CopyToStreamFromFunc(Stream source, Stream target, int blockSize, Func<byte[], byte[]> func)
        {
            byte[] buffer = new byte[blockSize];
            while (true)
            {
                int count = 0;
                int read;
                // Read may return fewer bytes than asked for, so this loops until the block is
                // full or the source ends; only the last block can be short.
                while (count < blockSize && (read = source.Read(buffer, count, blockSize - count)) > 0)
                {
                    count += read;
                }
                // Zero bytes means the source has ended, so an empty source writes nothing.
                if (count == 0)
                {
                    return;
                }
                byte[] block = new byte[count];
                Array.Copy(buffer, block, count);
                byte[] result = func(block);
                target.Write(result, 0, result.Length);
            }
        }
    }
}
