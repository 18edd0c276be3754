/*
 * Represents one order: a two-byte type tag and a payload whose length comes from
 * ParamSize.getOrderSize for that type, with no length on the wire. Reading from bytes copies the
 * payload only when that size is positive; otherwise the payload stays null. toBytes writes the
 * tag and then the payload when one is present. Equals compares only the type.
 */
using ZENNETO.Params;
using ZENNETO.Utils;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;


namespace ZENNETO.Models
{
    public class Order
    {
        private ZENNETO.Params.Order type;
        private byte[] payload;

        public Order(ZENNETO.Params.Order type)
        {
            this.Type = type;
            // An empty array rather than null, so Payload is always set for orders built in code.
            this.Payload = new byte[0];
        }

        public Order(ZENNETO.Params.Order type, byte[] payload)
        {
            this.Type = type;
            this.Payload = payload;
        }

        public Order(byte[] bytes, ref int index)
        {
            this.type = (ZENNETO.Params.Order)ByteUtils.byteToShort(bytes, ref index);
            int orderSize = ParamSize.getOrderSize(type);
            // For a size of zero or below, no bytes are copied and payload stays null, which
            // toBytes handles by writing only the tag.
            if (orderSize > 0)
            {
                if (index < 0 || orderSize > bytes.Length - index)
                {
                    throw new ArgumentOutOfRangeException(nameof(bytes));
                }
                payload = new byte[orderSize];
                Array.Copy(bytes, index, payload, 0, orderSize);
            }
            index = index + orderSize;
        }

        public byte[] toBytes()
        {
            List<byte> buffer = new List<byte>();
            ByteUtils.encodeShort(buffer, (short)this.type);
            if (payload != null)
            {
                buffer.AddRange(payload);
            }

            return buffer.ToArray();
        }

        public override bool Equals(object obj)
        {
            if (obj == null || (this.GetType() != obj.GetType()))
            {
                return false;
            }
            return ((Order)obj).type == this.type;
        }


        public override int GetHashCode()
        {
            return base.GetHashCode();
        }

        public ZENNETO.Params.Order Type { get => type; set => type = value; }
        public byte[] Payload { get => payload; set => payload = value; }
    }
}
