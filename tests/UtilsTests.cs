/*
 * Round-trip tests for byte, stream, compression, crypto and translation helpers. Each test writes
 * with one helper, reads back with its counterpart and checks the values. Byte decoders share a
 * ref index that each read advances, so reads must follow the write order and end exactly at the
 * data's length. Stream reads consume the stream in the order things were sent.
 */
using System;
using System.IO;
using System.Text;
using UnityEngine;
using Xunit;
using ZENNETO.Utils;

public class UtilsTests
{
    [Fact]
    public void byteUtilsDecodesWhatItEncodes()
    {
        // The values are packed back to back. The reads below must follow this order and these
        // types.
        byte[] bytes = ByteUtils.encode(7, 1.5f, true, (short)-2, new Quaternion(1, 2, 3, 4), new Vector3(5, 6, 7), new Vector2(8, 9));
        int index = 0;
        Assert.Equal(7, ByteUtils.byteToInteger(bytes, ref index));
        Assert.Equal(1.5f, ByteUtils.byteToFloat(bytes, ref index));
        Assert.True(ByteUtils.byteToBoolean(bytes, ref index));
        Assert.Equal(-2, ByteUtils.byteToShort(bytes, ref index));
        Assert.Equal(new Quaternion(1, 2, 3, 4), ByteUtils.byteToQuaternion(bytes, ref index));
        Assert.Equal(new Vector3(5, 6, 7), ByteUtils.byteToVector3(bytes, ref index));
        Assert.Equal(new Vector2(8, 9), ByteUtils.byteToVector2(bytes, ref index));
        Assert.Equal(bytes.Length, index);
    }

    [Fact]
    public void byteUtilsArraysRefuseACountPastTheData()
    {
        System.Collections.Generic.List<byte> list = new System.Collections.Generic.List<byte>();
        // Two vectors are written. Reading the array back gives the second one at position 1.
        ByteUtils.vector3Array(list, new[] { new Vector3(1, 2, 3), new Vector3(4, 5, 6) });
        int index = 0;
        Assert.Equal(new Vector3(4, 5, 6), ByteUtils.byteToVector3Array(list.ToArray(), ref index)[1]);

        // Dropping the last byte leaves the second vector one byte short. The decoder must throw,
        // not return a shortened array.
        byte[] cut = list.GetRange(0, list.Count - 1).ToArray();
        index = 0;
        Assert.Throws<ArgumentOutOfRangeException>(() => ByteUtils.byteToVector3Array(cut, ref index));
    }

    [Fact]
    public void streamUtilsReadsWhatItSends()
    {
        MemoryStream stream = new MemoryStream();
        // Both ints from one sendInt call are read back with one receiveInt each.
        StreamUtils.sendInt(stream, 1, 2);
        StreamUtils.sendLong(stream, 1L << 40);
        StreamUtils.sendString(stream, "héllo", "UTF8");
        StreamUtils.sendBytes(stream, new byte[20000]);
        StreamUtils.sendInt(stream, -5);
        stream.Position = 0;

        Assert.Equal(1, StreamUtils.receiveInt(stream));
        Assert.Equal(2, StreamUtils.receiveInt(stream));
        Assert.Equal(1L << 40, StreamUtils.receiveLong(stream));
        Assert.Equal("héllo", StreamUtils.receiveString(stream, "UTF8"));
        long progress = 0;
        // The 20000-byte block is read with a progress callback. The last value reported must be
        // the full count.
        Assert.Equal(20000, StreamUtils.ReadBytes(stream, (current, max) => progress = current).Length);
        Assert.Equal(20000, progress);
        // The -5 sits where receiveBytes expects a length, and the expected result is null.
        Assert.Null(StreamUtils.receiveBytes(stream));
    }

    // A stream that hands over one byte a read, as a network stream may.
    private class OneByteAtATime : MemoryStream
    {
        public OneByteAtATime(byte[] bytes) : base(bytes) { }
        /// <summary>
        /// Caps every read at one byte, so the receive methods must keep reading until each value
        /// is complete.
        /// </summary>
        public override int Read(byte[] buffer, int offset, int count) => base.Read(buffer, offset, Math.Min(count, 1));
    }

    [Fact]
    public void streamUtilsWaitsForEveryByteAndRefusesACutStream()
    {
        MemoryStream sent = new MemoryStream();
        StreamUtils.sendInt(sent, 0x01020304);
        StreamUtils.sendLong(sent, 1L << 40);
        sent.WriteByte(9);
        // The length 10 is announced but only 4 bytes follow, so the stream ends early.
        StreamUtils.sendInt(sent, 10);
        sent.Write(new byte[4], 0, 4);
        OneByteAtATime stream = new OneByteAtATime(sent.ToArray());

        Assert.Equal(0x01020304, StreamUtils.receiveInt(stream));
        Assert.Equal(1L << 40, StreamUtils.receiveLong(stream));
        Assert.Equal(9, StreamUtils.receiveByte(stream));
        // 10 octets annoncés, 4 reçus avant la fin du flux
        Assert.Null(StreamUtils.receiveBytes(stream));
        // The stream is exhausted after the cut block, so another single-byte read throws.
        Assert.Throws<EndOfStreamException>(() => StreamUtils.receiveByte(stream));
    }

    [Theory]
    [InlineData(CompressionUtils.Algorithm.GZIP)]
    [InlineData(CompressionUtils.Algorithm.DEFLATE)]
    [InlineData(CompressionUtils.Algorithm.LZ4)]
    [InlineData(CompressionUtils.Algorithm.NO_COMPRESSION)]
    public void compressionRoundTrips(CompressionUtils.Algorithm algorithm)
    {
        // "scène " is 7 UTF-8 bytes because è takes two, so the data is 140000 bytes of repetitive
        // text.
        byte[] data = Encoding.UTF8.GetBytes(string.Concat(System.Linq.Enumerable.Repeat("scène ", 20000)));
        byte[] withByte = CompressionUtils.Compress(algorithm, data);
        // The output's first byte equals the algorithm value, and Decompress with the array alone
        // relies on that byte to give the data back.
        Assert.Equal((byte)algorithm, withByte[0]);
        Assert.Equal(data, CompressionUtils.Decompress(withByte));
        // The second form passes false to Compress and the algorithm to Decompress separately, and
        // must round-trip as well.
        Assert.Equal(data, CompressionUtils.Decompress(algorithm, CompressionUtils.Compress(algorithm, data, false)));
    }

    [Fact]
    public void cryptoHashesAndDecryptsWhatItEncrypts()
    {
        Assert.Equal("a9993e364706816aba3e25717850c26c9cd0d89d", CryptoUtils.sha1("abc"));
        byte[] clear = Encoding.UTF8.GetBytes("données secrètes");
        byte[] encrypted = CryptoUtils.encryptAES(clear);
        Assert.NotEqual(encrypted, CryptoUtils.encryptAES(clear));
        Assert.Equal(clear, CryptoUtils.decryptAES(encrypted));

        // Le mot de passe donné sert aux deux sens, et lui seul
        byte[] withPassword = CryptoUtils.encryptAES(clear, "autre mot de passe");
        Assert.Equal(clear, CryptoUtils.decryptAES(withPassword, "autre mot de passe"));
        byte[] withDefault = null;
        try
        {
            withDefault = CryptoUtils.decryptAES(withPassword);
        }
        catch (System.Security.Cryptography.CryptographicException)
        {
        }
        // Decrypting with the default password may throw or return other bytes. withDefault stays
        // null when it throws, so this check covers both outcomes.
        Assert.NotEqual(clear, withDefault);
    }

    [Fact]
    public void tTranslatesKnownKeysAndKeepsOthers()
    {
        // A known key returns its English text. An unknown key comes back unchanged.
        Assert.Equal("Loading scene", T.t("Chargement de la scène"));
        Assert.Equal("Inconnu", T.t("Inconnu"));
    }
}
