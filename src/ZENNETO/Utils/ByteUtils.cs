/*
 * Converts numbers, strings, Unity vectors, colors, rectangles, matrices and arrays of them to
 * bytes and back. Writers either append to a caller's List<byte> or return a new array. Composite
 * values are written as successive floats through encodeFloats, arrays as an int count followed by
 * the elements, and strings as an int byte count followed by UTF-8 bytes. Readers take the buffer
 * with a ref index that each call advances past what it consumed, so a message is decoded by
 * calling the readers in the same order the writers were called. All numbers go through
 * BitConverter, so the byte order is the machine's own and both ends must share it.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Text;

namespace ZENNETO.Utils
{
    // Convertisseur bytes vers types et vice versa
    public class ByteUtils
    {

        #region VECTORS

        /// <summary>
        /// The appending overloads let many values be packed into one list. The array-returning
        /// overloads wrap a single value in a fresh list.
        /// </summary>
        public static void vector2(List<byte> list, Vector2 v)
        {
            encodeFloats(list, v.x, v.y);
        }

        public static byte[] vector2(Vector2 v)
        {
            List<byte> list = new List<byte>();
            encodeFloats(list, v.x, v.y);
            return list.ToArray();
        }


        public static void vector3(List<byte> list, Vector3 v)
        {
            encodeFloats(list, v.x, v.y, v.z);
        }

        public static byte[] vector3(Vector3 v)
        {
            List<byte> list = new List<byte>();
            encodeFloats(list, v.x, v.y, v.z);
            return list.ToArray();
        }

        public static void vector4(List<byte> list, Vector4 v)
        {
            encodeFloats(list, v.x, v.y, v.z, v.w);
        }

        public static byte[] vector4(Vector4 v)
        {
            List<byte> list = new List<byte>();
            encodeFloats(list, v.x, v.y, v.z, v.w);
            return list.ToArray();
        }

        public static void quaternion(List<byte> list, Quaternion q)
        {
            encodeFloats(list, q.x, q.y, q.z, q.w);
        }

        public static byte[] quaternion(Quaternion q)
        {
            List<byte> list = new List<byte>();
            encodeFloats(list, q.x, q.y, q.z, q.w);
            return list.ToArray();
        }

        /// <summary>
        /// Rect is written as x, y, width, height, which is the order byteToRect reads back.
        /// </summary>
        public static void rectangle(List<byte> list, Rect r)
        {
            encodeFloats(list, r.x, r.y, r.width, r.height);
        }

        public static byte[] color(Color c)
        {
            List<byte> list = new List<byte>();
            encodeFloats(list, c.r, c.g, c.b, c.a);
            return list.ToArray();
        }

        public static void color(List<byte> list, Color c)
        {
            encodeFloats(list, c.r, c.g, c.b, c.a);
        }

        #endregion

        #region ARRAY VECTORS

        /// <summary>
        /// Array writers put the element count first as an int, and the matching byteTo...Array
        /// readers use it to size their result.
        /// </summary>
        public static void colorArray(List<byte> list, Color[] array)
        {
            integer(list, array.Length);
            foreach (Color c in array)
            {
                color(list, c);
            }
        }

        public static void vector2Array(List<byte> list, Vector2[] array)
        {
            integer(list, array.Length);
            foreach (Vector2 c in array)
            {
                vector2(list, c);
            }
        }

        public static void vector3Array(List<byte> list, Vector3[] array)
        {
            integer(list, array.Length);
            foreach (Vector3 c in array)
            {
                vector3(list, c);
            }
        }

        public static void vector4Array(List<byte> list, Vector4[] array)
        {
            integer(list, array.Length);
            foreach (Vector4 c in array)
            {
                vector4(list, c);
            }
        }

        public static void integerArray(List<byte> l, int[] array)
        {
            integer(l, array.Length);
            foreach (int c in array)
            {
                integer(l, c);
            }
        }

        #endregion

        #region ENCODE

        /// <summary>
        /// Floats are appended in argument order, so a Vector3 becomes x then y then z, the order
        /// the byteToVector readers expect.
        /// </summary>
        private static void encodeFloats(List<byte> l, params Single[] vars)
        {
            for (int i = 0; i < vars.Length; i++)
            {
                floatNumber(l, vars[i]);
            }
        }

        /// <summary>
        /// Each object is tested against every type. Because the types are distinct, at most one
        /// branch writes for it. An object of any other type, such as a string or a double, adds no
        /// bytes.
        /// </summary>
        public static byte[] encode(params object[] objects)
        {
            List<byte> l = new List<byte>();

            foreach (object o in objects)
            {
                if (o is int) integer(l, (int)o);
                if (o is float) floatNumber(l, (float)o);
                if (o is bool) boolean(l, (bool)o);
                if (o is short) encodeShort(l, (short)o);
                if (o is Color) color(l, (Color)o);
                if (o is Quaternion) quaternion(l, (Quaternion)o);
                if (o is Vector4) vector4(l, (Vector4)o);
                if (o is Vector3) vector3(l, (Vector3)o);
                if (o is Vector2) vector2(l, (Vector2)o);

            }

            return l.ToArray();
        }

        public static void integer(List<byte> list, int i)
        {
            // BitConverter gives 4 bytes for an int, in the machine's byte order.
            list.AddRange(BitConverter.GetBytes(i));
        }

        public static byte[] integer(int i)
        {
            return BitConverter.GetBytes(i);
        }

        public static void encodeShort(List<byte> list, short i)
        {
            list.AddRange(BitConverter.GetBytes(i));
        }

        public static byte[] floatNumber(float i)
        {
            return BitConverter.GetBytes(i);
        }

        public static List<byte> floatNumber(List<byte> list, float i)
        {
            list.AddRange(BitConverter.GetBytes(i));
            return list;
        }

        public static List<byte> encodeLong(List<byte> list, Int64 l)
        {
            list.AddRange(BitConverter.GetBytes(l));
            return list;
        }

        public static void boolean(List<byte> list, bool b)
        {
            // A bool becomes a single byte: 1 for true and 0 for false.
            list.AddRange(BitConverter.GetBytes(b));
        }

        public static byte[] boolean(bool b)
        {
            return BitConverter.GetBytes(b);
        }

        /// <summary>
        /// The prefix is the UTF-8 byte count, not the character count. For example, "é" is one
        /// character but two bytes, so a prefix of 2 precedes it. A null string throws from
        /// GetBytes.
        /// </summary>
        public static void encodeString(List<byte> list, string s)
        {
            byte[] bytes = Encoding.UTF8.GetBytes(s);
            integer(list, bytes.Length);

            list.AddRange(bytes);
        }

        public static byte[] encodeString(string s)
        {
            List<byte> list = new List<byte>();
            encodeString(list, s);
            return list.ToArray();
        }

        #endregion

        #region MATRIX & TRANSFORMS

        /// <summary>
        /// Columns are written 0 to 3, each as four floats. byteToMatrix4x4 reads them back in the
        /// same order, so the element layout round-trips.
        /// </summary>
        internal static void matrix44(List<byte> l, Matrix4x4 m)
        {
            vector4(l, m.GetColumn(0));
            vector4(l, m.GetColumn(1));
            vector4(l, m.GetColumn(2));
            vector4(l, m.GetColumn(3));
        }

        public static Matrix4x4 byteToMatrix4x4(byte[] b, ref int index)
        {
            Matrix4x4 m = new Matrix4x4();

            m.SetColumn(0, byteToVector4(b, ref index));
            m.SetColumn(1, byteToVector4(b, ref index));
            m.SetColumn(2, byteToVector4(b, ref index));
            m.SetColumn(3, byteToVector4(b, ref index));

            return m;
        }



        #endregion

        #region DECODE

        public static Quaternion byteToQuaternion(byte[] b, ref int index)
        {
            // index is advanced first, and each float is read at an offset back from the new
            // position. Starting at 10, index becomes 10 + SIZE_QUATERNION, and the four floats
            // come from 10, 10 + SIZE_FLOAT, 10 + 2·SIZE_FLOAT and 10 + 3·SIZE_FLOAT.
            index += Conf.SIZE_QUATERNION;
            return new Quaternion(BitConverter.ToSingle(b, index - Conf.SIZE_QUATERNION),
                BitConverter.ToSingle(b, index - Conf.SIZE_QUATERNION + Conf.SIZE_FLOAT),
                BitConverter.ToSingle(b, index - Conf.SIZE_QUATERNION + Conf.SIZE_FLOAT * 2),
                BitConverter.ToSingle(b, index - Conf.SIZE_QUATERNION + Conf.SIZE_FLOAT * 3));
        }

        public static Vector4 byteToVector4(byte[] b, ref int index)
        {
            // This uses the same layout as byteToQuaternion, with the quaternion size standing for
            // the size of four floats.
            index += Conf.SIZE_QUATERNION;
            return new Vector4(BitConverter.ToSingle(b, index - Conf.SIZE_QUATERNION),
                BitConverter.ToSingle(b, index - Conf.SIZE_QUATERNION + Conf.SIZE_FLOAT),
                BitConverter.ToSingle(b, index - Conf.SIZE_QUATERNION + Conf.SIZE_FLOAT * 2),
                BitConverter.ToSingle(b, index - Conf.SIZE_QUATERNION + Conf.SIZE_FLOAT * 3));
        }

        public static Vector3 byteToVector3(byte[] b, ref int index)
        {
            index += Conf.SIZE_VECTOR3;
            return new Vector3(BitConverter.ToSingle(b, index - Conf.SIZE_VECTOR3),
                BitConverter.ToSingle(b, index - Conf.SIZE_VECTOR3 + Conf.SIZE_FLOAT),
                BitConverter.ToSingle(b, index - Conf.SIZE_VECTOR3 + Conf.SIZE_FLOAT * 2));
        }

        public static Vector2 byteToVector2(byte[] b, ref int index)
        {
            index += Conf.SIZE_VECTOR2;
            return new Vector2(BitConverter.ToSingle(b, index - Conf.SIZE_VECTOR2),
                BitConverter.ToSingle(b, index - Conf.SIZE_VECTOR2 + Conf.SIZE_FLOAT));
        }

        public static int byteToInteger(byte[] b, ref int index)
        {
            // The same advance-then-read pattern runs through all the readers below. If the buffer
            // is too short, BitConverter throws after index has already been advanced.
            index += Conf.SIZE_INT;
            return BitConverter.ToInt32(b, index - Conf.SIZE_INT);
        }

        /// <summary>
        /// Reads from offset 0 with no cursor, for a buffer that holds just one int.
        /// </summary>
        public static int byteToInteger(byte[] b)
        {
            return BitConverter.ToInt32(b, 0);
        }

        public static double byteToDouble(byte[] b, ref int index)
        {
            index += Conf.SIZE_DOUBLE;
            return BitConverter.ToDouble(b, index - Conf.SIZE_DOUBLE);
        }

        public static float byteToFloat(byte[] b, ref int index)
        {
            index += Conf.SIZE_FLOAT;
            return BitConverter.ToSingle(b, index - Conf.SIZE_FLOAT);
        }

        public static Int64 byteToLong(byte[] b, ref int index)
        {
            index += Conf.SIZE_LONG;
            return BitConverter.ToInt64(b, index - Conf.SIZE_LONG);
        }

        public static bool byteToBoolean(byte[] b, ref int index)
        {
            index += Conf.SIZE_BOOLEAN;
            // Any nonzero byte reads as true.
            return BitConverter.ToBoolean(b, index - Conf.SIZE_BOOLEAN);
        }

        public static char byteToChar(byte[] b, ref int index)
        {
            index += Conf.SIZE_CHAR;
            return BitConverter.ToChar(b, index - Conf.SIZE_CHAR);
        }

        /// <summary>
        /// Decodes a string at the start of b and discards the final position.
        /// </summary>
        public static string byteToString(byte[] b)
        {
            int index = 0;
            return byteToString(b, ref index);

        }

        public static string byteToString(byte[] b, ref int index)
        {
            // The length prefix comes first, and index is then moved past the text so the next
            // reader starts after it. A prefix of 5 read at index 0 leaves index at SIZE_INT + 5
            // and decodes bytes SIZE_INT through SIZE_INT + 4.
            int size = byteToInteger(b, ref index);
            index += size;

            return Encoding.UTF8.GetString(b, index - size, size);
        }

        public static short byteToShort(byte[] b, ref int index)
        {
            index += Conf.SIZE_SHORT;
            return BitConverter.ToInt16(b, index - Conf.SIZE_SHORT);
        }

        #endregion

        #region UNITY

        public static Color byteToColor(byte[] b, ref int index)
        {
            // C# evaluates arguments left to right, so the four reads fill r, g, b, a in the order
            // color writes them.
            return new Color(byteToFloat(b, ref index), byteToFloat(b, ref index), byteToFloat(b, ref index), byteToFloat(b, ref index));
        }

        public static Rect byteToRect(byte[] b, ref int index)
        {
            return new Rect(byteToFloat(b, ref index), byteToFloat(b, ref index), byteToFloat(b, ref index), byteToFloat(b, ref index));
        }

        #endregion

        #region ARRAYS

        /// <summary>
        /// Reads the element count and checks it before any allocation: it must be non-negative and
        /// must fit in the bytes left after the count. Dividing instead of multiplying keeps size *
        /// elementSize from overflowing. With 50 bytes left and elementSize 12, at most 4 elements
        /// pass, and a count of 5 throws ArgumentOutOfRangeException.
        /// </summary>
        private static int readArrayCount(byte[] b, ref int index, int elementSize)
        {
            int size = byteToInteger(b, ref index);
            if (size < 0 || size > (b.Length - index) / elementSize)
                throw new ArgumentOutOfRangeException("size", size, "Taille de tableau invalide");
            return size;
        }

        public static Vector4[] byteToVector4Array(byte[] b, ref int index)
        {
            int size = readArrayCount(b, ref index, Conf.SIZE_QUATERNION);
            Vector4[] res = new Vector4[size];
            for (int i = 0; i < size; i++)
            {
                res[i] = byteToVector4(b, ref index);
            }

            return res;
        }

        public static Vector3[] byteToVector3Array(byte[] b, ref int index)
        {
            int size = readArrayCount(b, ref index, Conf.SIZE_VECTOR3);
            Vector3[] res = new Vector3[size];
            for (int i = 0; i < size; i++)
            {
                res[i] = byteToVector3(b, ref index);
            }

            return res;
        }

        public static Vector2[] byteToVector2Array(byte[] b, ref int index)
        {
            int size = readArrayCount(b, ref index, Conf.SIZE_VECTOR2);
            Vector2[] res = new Vector2[size];
            for (int i = 0; i < size; i++)
            {
                res[i] = byteToVector2(b, ref index);
            }

            return res;
        }

        public static int[] byteToIntegerArray(byte[] b, ref int index)
        {
            int size = readArrayCount(b, ref index, Conf.SIZE_INT);
            int[] res = new int[size];
            for (int i = 0; i < size; i++)
            {
                res[i] = byteToInteger(b, ref index);
            }
            return res;
        }

        public static Color[] byteToColorArray(byte[] b, ref int index)
        {
            // Four floats per color, matching what byteToColor consumes.
            int size = readArrayCount(b, ref index, Conf.SIZE_FLOAT * 4);
            Color[] res = new Color[size];
            for (int i = 0; i < size; i++)
            {
                res[i] = byteToColor(b, ref index);
            }

            return res;
        }

        #endregion


        public static byte[] getRange(byte[] data, int index, int count)
        {
            // count is cut to what remains after index. A 10-byte array with index 7 and count 5
            // yields 3 bytes, and a negative count yields an empty array.
            count = Mathf.Clamp(count, 0, data.Length - index);
            var result = new byte[count];
            Array.Copy(data, index, result, 0, count);
            return result;
        }
    }
}
