/*
 * Holds one global update: a two-byte type tag read as UpdateGlobal, followed by a payload whose
 * length is not written to the stream but looked up from ParamSize by that type. The byte
 * constructor advances the caller's shared index past the tag and the payload, so several entries
 * can be read one after another, and toBytes writes the same tag-then-payload layout back. Equals
 * compares only the type, so two entries with different payloads count as equal.
 */
using ZENNETO.Params;
using ZENNETO.Utils;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;


namespace ZENNETO.Models
{
    public class GlobalModification
    {
        private UpdateGlobal updateGlobalParam;
        private byte[] payload;

        public UpdateGlobal UpdateGlobalParam { get => updateGlobalParam; set => updateGlobalParam = value; }
        public byte[] Payload { get => payload; }

        public GlobalModification(UpdateGlobal updateGlobalParam, byte[] payload)
        {
            this.UpdateGlobalParam = updateGlobalParam;
            this.payload = payload;
        }

        public GlobalModification(byte[] bytesArray, ref int index)
        {
            // byteToShort moves index past the tag, so the size check below is measured from the
            // first payload byte.
            this.UpdateGlobalParam = (UpdateGlobal)ByteUtils.byteToShort(bytesArray, ref index);
            int globalSize = ParamSize.getGlobalSize(UpdateGlobalParam);
            // Writing the check as size > Length - index avoids overflow in index + size; for
            // example, Length 10 and index 4 allow at most 6 payload bytes.
            if (globalSize < 0 || index < 0 || globalSize > bytesArray.Length - index)
            {
                throw new ArgumentOutOfRangeException(nameof(bytesArray));
            }
            payload = new byte[globalSize];
            Array.Copy(bytesArray, index, payload, 0, globalSize);
            index = index + globalSize;
        }

        /// <summary>
        /// Pasando a bytearray.
        /// </summary>
        /// <returns>Global Modification en bytes.</returns>
        public byte[] toBytes()
        {
            List<byte> buffer = new List<byte>();
            ByteUtils.encodeShort(buffer, (short)UpdateGlobalParam);
            buffer.AddRange(Payload);

            return buffer.ToArray();
        }

        public override bool Equals(object obj)
        {
            if (obj == null || (this.GetType() != obj.GetType()))
            {
                return false;
            }
            return this.updateGlobalParam == ((GlobalModification)obj).updateGlobalParam;
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }
    }

}
