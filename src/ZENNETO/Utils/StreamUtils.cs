/*
 * Sends and receives length-prefixed data over a Stream. Each string or byte block is written as
 * an int length followed by the bytes, and each receiver reads that length first, then pulls
 * exactly that many bytes through readChunks. readChunks loops because a single Stream.Read may
 * return fewer bytes than asked. Sender and receiver must make matching calls in the same order,
 * and strings must use the same encoding name on both sides.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Text;

namespace ZENNETO.Utils
{
    public static class StreamUtils
    {
        public static void sendString(Stream stream, String s, String type="ASCII")
        {
            // The encoding name is case-insensitive. Any name other than ASCII, UTF8 or UTF32
            // falls to UTF-16 little-endian (Encoding.Unicode).
            type = type.ToUpper();

            byte[] bytes;

            if (type.Equals("ASCII"))
            {
                bytes = Encoding.ASCII.GetBytes(s);
            }
            else if (type.Equals("UTF8"))
            {
                bytes = Encoding.UTF8.GetBytes(s);
            }
            else if (type.Equals("UTF32"))
            {
                bytes = Encoding.UTF32.GetBytes(s);
            }
            else
            {
                bytes = Encoding.Unicode.GetBytes(s);
            }

            // The prefix is the byte count, so in UTF32 a 3-character string sends 12.
            sendInt(stream, bytes.Length);
            stream.Write(bytes, 0, bytes.Length);
        }

        public static String receiveString(Stream stream, String type="ASCII")
        {
            type = type.ToUpper();

            int length = receiveInt(stream);
            byte[] bytes = readChunks(stream, length, null);

            if (type.Equals("ASCII"))
            {
                return Encoding.ASCII.GetString(bytes);
            }else if (type.Equals("UTF8"))
            {
                return Encoding.UTF8.GetString(bytes);
            }else if (type.Equals("UTF32"))
            {
                return Encoding.UTF32.GetString(bytes);
            }
            
            return Encoding.Unicode.GetString(bytes);

        }

        public static void sendBytes(Stream stream, List<byte> bytes)
        {
            sendBytes(stream, bytes.ToArray());
        }

        public static void sendBytes(Stream stream, byte[] bytes)
        {
            // Uses the same framing as sendString, a 4-byte length followed by the data, and
            // receiveBytes reads it back.
            stream.Write(BitConverter.GetBytes(bytes.Length), 0, Conf.SIZE_INT);
            stream.Write(bytes, 0, bytes.Length);
        }

        /// <summary>
        /// Values are written back to back with no count, so the receiver must know how many to
        /// read.
        /// </summary>
        public static void sendInt(Stream stream, params int[] vals)
        {
                foreach (int val in vals)
                {
                    stream.Write(BitConverter.GetBytes(val), 0, Conf.SIZE_INT);

                }
        }

        public static int receiveInt(Stream stream)
        {
            byte[] bytes = readChunks(stream, Conf.SIZE_INT, null);

            return BitConverter.ToInt32(bytes, 0);
        }

        public static void sendLong(Stream stream, long val)
        {
            byte[] bytes = BitConverter.GetBytes(val);
            stream.Write(bytes, 0, Conf.SIZE_LONG);
        }


        public static long receiveLong(Stream stream)
        {
            byte[] bytes = readChunks(stream, Conf.SIZE_LONG, null);

            return BitConverter.ToInt64(bytes, 0);
        }

        public static byte receiveByte(Stream stream)
        {
            byte[] bytes = readChunks(stream, 1, null);

            return bytes[0];
        }

        public static byte[] receiveBytes(Stream stream)
        {
            return ReadBytes(stream, null);
        }
        public static byte[] ReadBytes(Stream stream, Action<long, long> progress)
        {

            // The length is read outside the try, so a failure there propagates. A failure while
            // reading the body is logged and null is returned.
            int lenToGet = receiveInt(stream);

            byte[] fullBuffer = null;

            try
            {
                fullBuffer = readChunks(stream, lenToGet, progress);
            }catch (Exception e)
            {
                UnityEngine.Debug.LogException(e);
            }

            return fullBuffer;
        }

        private static byte[] readChunks(Stream stream, int lenToGet, Action<long, long> progress)
        {
            // A negative length is refused before anything is allocated.
            if (lenToGet < 0)
                throw new InvalidDataException("Taille invalide = " + lenToGet);

            const int SIZE_SEND = 8192;
            byte[] tempBuffer = new byte[SIZE_SEND];
            long sumBytesRead = 0;
            int bytesRead;

            using (MemoryStream received = new MemoryStream(Math.Min(lenToGet, SIZE_SEND)))
            {
                do
                {
                    // Each pass asks for at most 8192 bytes and never more than is still owed, so
                    // bytes belonging to the next message are not consumed. For 20000 bytes the
                    // requests are 8192, 8192 and 3616, if each read is filled.
                    bytesRead = stream.Read(tempBuffer, 0, (int)Math.Min(tempBuffer.Length, lenToGet - sumBytesRead));
                    received.Write(tempBuffer, 0, bytesRead);

                    sumBytesRead += bytesRead;
                    if (progress != null)
                        progress(sumBytesRead, lenToGet);

                } while (bytesRead > 0 && sumBytesRead != lenToGet);

                // The loop also ends when Read returns 0, meaning the stream has ended, and a
                // short total is then an error. A zero length makes one Read of 0 bytes and
                // returns an empty array.
                if (sumBytesRead != lenToGet)
                    throw new EndOfStreamException("Flux terminé après " + sumBytesRead + " octets sur " + lenToGet);

                return received.ToArray();
            }
        }

    }
}
