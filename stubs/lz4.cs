// Stand-in for the native lz4 Unity plug-in: hands on to NuGet's K4os.Compression.LZ4.
using K4os.Compression.LZ4;

public class lz4
{
    public static byte[] Compress(byte[] input, int level)
    {
        return LZ4Pickler.Pickle(input, (LZ4Level)level);
    }

    public static byte[] Decompress(byte[] input)
    {
        return LZ4Pickler.Unpickle(input);
    }
}
