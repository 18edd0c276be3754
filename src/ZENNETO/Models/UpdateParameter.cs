/*
 * Represents one parameter update, laid out as type (short), extra id (short), then payload. The
 * payload length is not on the wire: for fixed types it comes from ParamSize.getParamSize, and for
 * types ParamSize marks as variable it is computed from the data at the current index, which
 * already points past type and extra id. The byte constructor advances the caller's index past the
 * whole entry.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ZENNETO.Params;
using ZENNETO.Utils;

namespace ZENNETO.Models
{
    public class UpdateParameter
    {
        private UpdateParam type;
        private byte[] payload;
        private short extraId;

        public UpdateParameter(byte[] data, ref int index)
        {
            type = (UpdateParam)ByteUtils.byteToShort(data, ref index);
            extraId = ByteUtils.byteToShort(data, ref index);
            int size = 0;
            if (ParamSize.isVariableParamSize(Type))
            {
                // Index already points past type and extra id, so the size is derived from the
                // payload bytes themselves.
                size = ParamSize.getVariableParamSize(Type, data, index);
            }
            else
            {
                size = ParamSize.getParamSize(Type);
            }
            // Rejects a negative size or one that runs past the end of the array before copying.
            if (size < 0 || index < 0 || size > data.Length - index)
            {
                throw new ArgumentOutOfRangeException(nameof(data));
            }
            payload = ByteUtils.getRange(data, index, size);
            index = index + size;
        }

        /// <summary>
        /// The int extra id is narrowed by cast, so values outside the short range wrap.
        /// </summary>
        public UpdateParameter(UpdateParam type, int extraId, byte[] payload) : this(type, (short)extraId, payload)
        {

        }

        /// <summary>
        /// Parameters built without an extra id use -1.
        /// </summary>
        public UpdateParameter(UpdateParam type, byte[] payload) : this(type, -1, payload)
        {
        }

        public UpdateParameter(UpdateParam type, short extraId, byte[] payload)
        {
            this.type = type;
            this.extraId = extraId;
            this.payload = payload;
        }

        public UpdateParam Type { get => type; }
        public short ExtraId { get => extraId; }
        public byte[] Payload { get => payload; }

        public byte[] toBytes()
        {
            List<byte> buffer = new List<byte>();
            ByteUtils.encodeShort(buffer, (short)Type);
            ByteUtils.encodeShort(buffer, extraId);
            buffer.AddRange(payload);
            return buffer.ToArray();
        }
    }

}
