/*
 * Compresses and decompresses byte arrays with GZip, Deflate, LZ4 or no compression, optionally
 * prefixing the output with one byte that names the algorithm. Decompress(byte[]) reads that
 * prefix back, so data packed with algoInFirstBit false must go through the overload that takes
 * the algorithm explicitly. The GZip and Deflate paths run a framework stream over a MemoryStream
 * behind a 64 KiB buffer.
 */
using UnityEngine;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;


public class CompressionUtils
{

    private static int BUFFER_SIZE = 64 * 1024;

    /// <summary>
    /// The prefix byte is the enum ordinal (GZIP 0, DEFLATE 1, LZ4 2, NO_COMPRESSION 3), so
    /// reordering the members changes how stored data is read.
    /// </summary>
    public enum Algorithm { GZIP, DEFLATE, LZ4, NO_COMPRESSION}
    
    public static byte[] Compress(Algorithm typeCompression,byte[] array, bool algoInFirstBit = true)
    {
        byte[] compressed;
        if (typeCompression == Algorithm.GZIP)
        {
            compressed = CompressGzip(array);
        }
        else if(typeCompression == Algorithm.DEFLATE)
        {
            compressed = CompressDeflate(array);
        }
        else if(typeCompression == Algorithm.NO_COMPRESSION)
        {
            compressed = array;
        }
        else
        {
            // Any value not matched above, LZ4 included, lands here.
            compressed = CompressLZ4(array);
        }

        if (algoInFirstBit)
        {
            // Inserting the header at the front of a list shifts every byte, so a 1000-byte
            // payload becomes 1001 bytes with the algorithm at index 0.
            List<byte> newArray = new List<byte>(compressed);
            newArray.Insert(0, (byte)typeCompression);

            return newArray.ToArray();
        }
        else
        {
            return compressed;
        }
    }

    public static byte[] Decompress(byte[] array)
    {
        List<byte> list = new List<byte>(array);
        // Throws on an empty array because there is no header byte to read.
        byte typeCompressionByte = list[0];
        list.RemoveAt(0);

        return Decompress((Algorithm)typeCompressionByte,list.ToArray());
    }

    public static byte[] Decompress(Algorithm typeCompression, byte[] array)
    {

        if (typeCompression == Algorithm.LZ4)
        {
            return DecompressLZ4(array);
        }
        else if (typeCompression == Algorithm.DEFLATE)
        {
            return DecompressDeflate(array);
        }
        else if (typeCompression == Algorithm.NO_COMPRESSION)
        {
            return array;
        }
        // GZip is the fallback, so a header byte outside 0 to 3 is also treated as GZip data.
        return DecompressGzip(array);
    }

    public static byte[] CompressGzip(byte[] array)
    {
        using (var output = new MemoryStream())
        {
            using (var gzip = new BufferedStream(new GZipStream(output, CompressionMode.Compress), BUFFER_SIZE))
            {
                gzip.Write(array, 0, array.Length);
                // Closing the compression stream flushes the final compressed block before the
                // output is read, and ToArray still works after the disposing chain has closed the
                // MemoryStream.
                gzip.Close();
                gzip.Dispose();
            }
            return output.ToArray();
        }
    }

    public static byte[] DecompressGzip(byte[] array)
    {
        using (var msi = new MemoryStream(array))
        {
            List<byte> lstByte = new List<byte>();
            using (var gs = new BufferedStream(new GZipStream(msi, CompressionMode.Decompress),BUFFER_SIZE))
            {
                byte[] buffer = new byte[BUFFER_SIZE];
                int count = BUFFER_SIZE;
                
                // Each read copies only the first count bytes of the buffer, so a short final read
                // does not append stale bytes.
                while ((count = gs.Read(buffer, 0, BUFFER_SIZE)) > 0)
                {
                    lstByte.AddRange(new List<byte>(buffer).GetRange(0, count));
                }
                gs.Close();
                gs.Dispose();
            }
            msi.Close();
            msi.Dispose();
            return lstByte.ToArray();
        }

    }
    public static byte[] CompressDeflate(byte[] array)
    {
        using (var output = new MemoryStream())
        {
            using (var deflate = new BufferedStream(new DeflateStream(output, CompressionMode.Compress), BUFFER_SIZE))
            {
                deflate.Write(array, 0, array.Length);
                deflate.Close();
                deflate.Dispose();
            }
            return output.ToArray();
        }
    }

    public static byte[] DecompressDeflate(byte[] array)
    {
        using (var msi = new MemoryStream(array))
        {
            List<byte> lstByte = new List<byte>();
            using (var gs = new BufferedStream(new DeflateStream(msi, CompressionMode.Decompress), BUFFER_SIZE))
            {
                byte[] buffer = new byte[BUFFER_SIZE];
                int count = BUFFER_SIZE;

                while ((count = gs.Read(buffer, 0, BUFFER_SIZE)) > 0)
                {
                    lstByte.AddRange(new List<byte>(buffer).GetRange(0, count));
                }
                gs.Close();
                gs.Dispose();
            }
            msi.Close();
            msi.Dispose();
            return lstByte.ToArray();
        }

    }

    /// <summary>
    /// level defaults to 0 and is passed straight to lz4.Compress; Compress never passes any other
    /// level.
    /// </summary>
    public static byte[] CompressLZ4(byte[] array , int level = 0)
    {
        return lz4.Compress(array, level);
    }

    public static byte[] DecompressLZ4(byte[] array)
    {

        return lz4.Decompress(array);
    }


}
