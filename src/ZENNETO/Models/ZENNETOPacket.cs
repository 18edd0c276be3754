/*
 * A full packet on the wire is packet number (int), timestamp (long), then three counted sections
 * in turn: object modifications, global modifications and orders, each a short count followed by
 * entries. The byte constructor walks a single index through all three sections in that order,
 * with each entry constructor advancing it, and toBytes writes the same order. less removes from
 * this packet what another packet already carries, changing this packet in place; more returns a
 * new merged packet built from a byte round trip of this one and leaves this one unchanged. The
 * lists are exposed and replaced directly, so callers share them.
 */
using ZENNETO.Params;
using ZENNETO.Utils;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using System;


namespace ZENNETO.Models
{
    public class ZENNETOPacket
    {
        private int number;
        private long timeStamp;
        /// <summary>
        /// The three lists start empty so the byte constructor and the Add methods can append at
        /// once; the parameterised constructor replaces them with the caller's lists.
        /// </summary>
        private List<ObjectModification> objectModifications = new List<ObjectModification>();
        private List<GlobalModification> globalModifications = new List<GlobalModification>();
        private List<Order> orders = new List<Order>();

        /// <summary>
        /// Default constructor.
        /// </summary>
        public ZENNETOPacket()
        {
        }

        /// <summary>
        /// Constructor with params.
        /// </summary>
        /// <param name="number">Packet number.</param>
        /// <param name="timeStamp">Packet time stamp.</param>
        /// <param name="objectModifications">Package object modifications</param>
        /// <param name="globalModifications">Package global modifications</param>
        /// <param name="orders">Orders</param>
        public ZENNETOPacket(int number, long timeStamp, List<ObjectModification> objectModifications, List<GlobalModification> globalModifications, List<Order> orders)
        {
            // The lists are stored by reference, not copied, so later changes by the caller show
            // up in this packet.
            this.Number = number;
            this.timeStamp = timeStamp;
            this.objectModifications = objectModifications;
            this.globalModifications = globalModifications;
            this.Orders = orders;
        }

        /// <summary>
        /// Constructor from byte array.
        /// </summary>
        /// <param name="data">Data.</param>
        public ZENNETOPacket(byte[] data)
        {
            // One index is shared across all sections; each section starts where the previous one
            // ended, so reading order must match the order toBytes writes.
            int index = 0;
            Number = ByteUtils.byteToInteger(data, ref index);
            TimeStamp = ByteUtils.byteToLong(data, ref index);

            //ObjectModifications
            short totalObjectModifications = ByteUtils.byteToShort(data, ref index);
            for (int i = 0; i < totalObjectModifications; i++)
            {
                objectModifications.Add(new ObjectModification(data, ref index));
            }

            //Global modifications
            short totalGlobalModifications = ByteUtils.byteToShort(data, ref index);
            for (int i = 0; i < totalGlobalModifications; i++)
            {
                globalModifications.Add(new GlobalModification(data, ref index));
            }

            //Orders
            short totalOrders = ByteUtils.byteToShort(data, ref index);
            for (int i = 0; i < totalOrders; i++)
            {
                Orders.Add(new Order(data, ref index));
            }
        }

        /// <summary>
        /// Packet number.
        /// </summary>
        /// <value></value>
        public int Number { get => number; set => number = value; }

        /// <summary>
        /// Packet time stamp.
        /// </summary>
        public long TimeStamp { get => timeStamp; set => timeStamp = value; }

        /// <summary>
        /// Packet ObjectModifications
        /// </summary>
        public List<ObjectModification> ObjectModifications { get => objectModifications; set => objectModifications = value; }

        /// <summary>
        /// Packet Global Modifications.
        /// </summary>
        /// <value></value>
        public List<GlobalModification> GlobalModifications { get => globalModifications; set => globalModifications = value; }

        /// <summary>
        /// Orders list.
        /// </summary>
        /// <value></value>
        public List<Order> Orders { get => orders; set => orders = value; }

        /// <summary>
        ///  NOT HUMAN READABLE DATA seralization
        /// </summary>
        /// <returns></returns>
        public byte[] toBytes()
        {
            // Layout: number, timestamp, then object modifications, global modifications and
            // orders, each section preceded by its short count.
            List<byte> buffer = new List<byte>();
            ByteUtils.integer(buffer, Number);
            ByteUtils.encodeLong(buffer, TimeStamp);

            //Object modifications
            ByteUtils.encodeShort(buffer, (short)ObjectModifications.Count);
            foreach (ObjectModification objectModification in ObjectModifications)
            {
                buffer.AddRange(objectModification.toBytes());
            }

            //Global modifications
            ByteUtils.encodeShort(buffer, (short)globalModifications.Count);
            foreach (GlobalModification globalModification in globalModifications)
            {
                buffer.AddRange(globalModification.toBytes());
            }

            ByteUtils.encodeShort(buffer, (short)Orders.Count);
            foreach (Order order in Orders)
            {
                buffer.AddRange(order.toBytes());
            }

            return buffer.ToArray();
        }

        /// <summary>
        /// Check if the packet has some modifications.
        /// </summary>
        /// <returns></returns>
        public bool hasData()
        {
            // True if any of the three sections has at least one entry.
            return globalModifications.Count > 0 || objectModifications.Count > 0 || Orders.Count > 0;
        }

        public void AddOrder(Order order)
        {
            Orders.Add(order);
        }

        public void AddObjectModification(ObjectModification objectModification)
        {
            objectModifications.Add(objectModification);
        }

        /// <summary>
        /// Drops object modifications with no parameters, so the packet does not carry empty
        /// entries.
        /// </summary>
        public void AddObjectModificationNotEmpty(ObjectModification objectModification)
        {
            if (objectModification.hasData())
            {
                objectModifications.Add(objectModification);
            }
        }

        public void AddGlobalModification(GlobalModification globalModification)
        {
            globalModifications.Add(globalModification);
        }

        /// <summary>
        /// Removes all the common modifications of the packet given.
        /// </summary>
        /// <param name="lessPacket">Packet to make less.</param>
        public void less(ZENNETOPacket lessPacket)
        {
            // Each own object modification is subtracted against every entry in lessPacket with
            // the same id and kind; if none of its parameters remain, it is removed and i steps
            // back so the shifted next entry is not skipped.
            for (int i = 0; i < objectModifications.Count; i++)
            {
                foreach (ObjectModification objectMod in lessPacket.objectModifications)
                {
                    if (objectModifications[i].IdObject == objectMod.IdObject &&
                        objectModifications[i].TypeUpdate == objectMod.TypeUpdate)
                    {
                        objectModifications[i].less(objectMod);
                    }
                }
                if (!objectModifications[i].hasData())
                {
                    objectModifications.RemoveAt(i);
                    i--;
                }
            }

            //Quitando Global Modifications iguales
            for (int i = 0; i < globalModifications.Count; i++)
            {
                // Contains uses GlobalModification.Equals, which compares only the type, so an
                // entry is dropped whenever lessPacket has one of the same type, whatever the
                // payloads.
                if (lessPacket.globalModifications.Contains(globalModifications[i]))
                {
                    globalModifications.RemoveAt(i);
                    i--;
                }
            }

            //Quitando ordenes
            for (int i = 0; i < orders.Count; i++)
            {
                // Order.Equals also compares only the type, so orders are removed by type
                // regardless of payload.
                if (lessPacket.orders.Contains(orders[i]))
                {
                    orders.RemoveAt(i);
                    i--;
                }
            }

        }

        public ZENNETOPacket more(ZENNETOPacket zennetoPacket)
        {
            // The clone is rebuilt from toBytes, so its lists and modification objects are new and
            // merging into them leaves this packet untouched.
            ZENNETOPacket cloneMe = this.clone();

            //Merge object modifications
            foreach (ObjectModification objectModification in zennetoPacket.ObjectModifications)
            {
                // IndexOf uses ObjectModification.Equals, so this finds the first entry with the
                // same id and kind.
                int index = cloneMe.ObjectModifications.IndexOf(objectModification);
                if (index != -1)
                {
                    // Merges parameters into the clone's own entry: matching parameters are
                    // replaced and new ones appended.
                    cloneMe.ObjectModifications[index].more(objectModification);
                }
                else
                {
                    // Appends the other packet's own instance, not a copy, so that object is
                    // shared between the two packets.
                    cloneMe.ObjectModifications.Add(objectModification);
                }
            }

            //Merge global modifications.
            foreach (GlobalModification globalModification in zennetoPacket.GlobalModifications)
            {
                int index = cloneMe.GlobalModifications.IndexOf(globalModification);
                if (index != -1)
                {
                    // Because Equals matched only on type, the incoming entry replaces the local
                    // one whole, and its payload wins.
                    cloneMe.GlobalModifications[index] = globalModification;
                }
                else
                {
                    cloneMe.GlobalModifications.Add(globalModification);
                }
            }

            //Merge orders
            foreach (Order order in zennetoPacket.Orders)
            {
                int index = cloneMe.Orders.IndexOf(order);
                if (index != -1)
                {
                    // Same rule as for global modifications: an incoming order replaces the local
                    // order of the same type.
                    cloneMe.Orders[index] = order;
                }
                else
                {
                    cloneMe.Orders.Add(order);
                }
            }

            return cloneMe;
        }

        public override string ToString()
        {
            // Shows only the counts of the three sections, not their contents.
            return "Packet number=" + number + ", timestamp=" + timeStamp + ", Modifications= (" + objectModifications.Count + ", " + globalModifications.Count + "," + orders.Count + ")";
        }

        /// <summary>
        /// GlobalModification and Order do not override ToString, so their lines show the default
        /// object string.
        /// </summary>
        public string describe()
        {
            string buffer = ToString() + "\n";
            foreach (ObjectModification objectModification in ObjectModifications)
            {
                buffer += "Object modification: " + objectModification.ToString() + "\n";
            }
            foreach (GlobalModification globalModification in GlobalModifications)
            {
                buffer += "Global modification: " + globalModification.ToString() + "\n";
            }
            foreach (Order order in Orders)
            {
                buffer += "Order: " + order.ToString() + "\n";
            }
            return buffer;
        }

        /// <summary>
        /// True when any object modification carries a parameter of this type, whatever its extra
        /// id.
        /// </summary>
        public bool hasObjectModificationWithParam(UpdateParam param)
        {
            foreach (ObjectModification objectMod in objectModifications)
            {
                if (objectMod.hasParam(param))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// The copy goes through a full toBytes and parse round trip, so it holds only what the
        /// wire format carries.
        /// </summary>
        public ZENNETOPacket clone()
        {
            return new ZENNETOPacket(toBytes());
        }
    }
}
