/*
 * Groups the parameter updates for one object, identified by an integer id and an UpdateObject
 * kind. The wire layout is kind (short), id (int), parameter count (short), then the bytes of each
 * UpdateParameter. The byte constructor reads these fields in that order, advancing a shared index
 * so the caller can continue after it, and toBytes writes them back in the same order. less and
 * more subtract and merge parameter lists against another modification of the same id, matching
 * parameters by type and extra id. Equals compares only id and kind, which is how a packet finds
 * the matching entry before merging.
 */
using ZENNETO.Params;
using ZENNETO.Utils;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;


namespace ZENNETO.Models
{
    public class ObjectModification
    {
        private int idObject;
        /// <summary>
        /// Initialised here so the byte constructor can append to it and hasData works on a freshly
        /// built instance.
        /// </summary>
        private List<UpdateParameter> updateParameters = new List<UpdateParameter>();
        private UpdateObject typeUpdate;

        public int IdObject { get => idObject; set => idObject = value; }
        public UpdateObject TypeUpdate { get => typeUpdate; set => typeUpdate = value; }

        /// <summary>
        /// ObjectModification constructor.
        /// </summary>
        /// <param name="typeUpdate">UpdateObject</param>
        /// <param name="idObject">Id of the object.</param>
        public ObjectModification(UpdateObject typeUpdate, int idObject)
        {
            IdObject = idObject;
            TypeUpdate = typeUpdate;
        }

        /// <summary>
        /// ObjectModification constructor.
        /// </summary>
        /// <param name="bytesArray">Bytes containing the object modification.</param>
        /// <param name="index">Index of the bytes array in which the first information of this ObjectModification is.</param>
        public ObjectModification(byte[] bytesArray, ref int index)
        {
            TypeUpdate = (UpdateObject)ByteUtils.byteToShort(bytesArray, ref index);
            IdObject = ByteUtils.byteToInteger(bytesArray, ref index);

            // The count is a signed short, so a negative value makes the loop run zero times; each
            // UpdateParameter constructor consumes its own bytes and moves index forward.
            short totalParams = ByteUtils.byteToShort(bytesArray, ref index);
            for (int i = 0; i < totalParams; i++)
            {
                updateParameters.Add(new UpdateParameter(bytesArray, ref index));
            }
        }

        /// <summary>
        /// Add object update.
        /// </summary>
        /// <param name="paramUpdate">Type of the update parameter.</param>
        /// <param name="payload">Value updated.</param>
        public void addParamUpdate(UpdateParam paramUpdate, byte[] payload)
        {
            updateParameters.Add(new UpdateParameter(paramUpdate, payload));
        }

        /// <summary>
        /// Add update.
        /// </summary>
        /// <param name="updateParameter">Update parameter.</param>
        public void addParamUpdate(UpdateParameter updateParameter)
        {
            updateParameters.Add(updateParameter);
        }

        public byte[] toBytes()
        {
            List<byte> buffer = new List<byte>();
            ByteUtils.encodeShort(buffer, (short)typeUpdate);
            ByteUtils.integer(buffer, IdObject);

            //#Updates(size) + list of updates
            ByteUtils.encodeShort(buffer, (short)(updateParameters.Count));
            // Parameters are written in list order, which is the order the byte constructor reads
            // them back.
            foreach (UpdateParameter updateParameter in updateParameters)
            {
                buffer.AddRange(updateParameter.toBytes());
            }

            return buffer.ToArray();
        }

        public override bool Equals(object obj)
        {
            if (obj == null || (this.GetType() != obj.GetType()))
            {
                return false;
            }
            return this.IdObject == ((ObjectModification)obj).IdObject
                && this.TypeUpdate == ((ObjectModification)obj).TypeUpdate;
        }

        /// <summary>
        /// ZENNETOPacket uses this to drop entries that less has emptied, and to skip empty ones
        /// when adding.
        /// </summary>
        public bool hasData()
        {
            return this.updateParameters.Count > 0;
        }

        /// <summary>
        /// Returns the live list, so changes made through it alter this object and what toBytes
        /// writes.
        /// </summary>
        public List<UpdateParameter> getUpdateParameters()
        {
            return updateParameters;
        }

        /// <summary>
        /// Removes all the parameters that are the same to other ObjectModification.
        /// </summary>
        /// <param name="other"></param>
        public void less(ObjectModification other)
        {
            // Only the object id is compared here; ZENNETOPacket.less also matches the kind before
            // calling.
            if (idObject != other.idObject)
            {
                return;
            }

            foreach (UpdateParameter othersParam in other.updateParameters)
            {
                // Every local parameter whose type and extra id match is removed, not only the
                // first one found.
                for (int i = 0; i < updateParameters.Count; i++)
                {
                    if (othersParam.Type == updateParameters[i].Type && othersParam.ExtraId == updateParameters[i].ExtraId)
                    {
                        updateParameters.Remove(updateParameters[i]);
                        // RemoveAt shifts the next element into slot i, so i steps back to recheck
                        // that slot; with [X1, Y, X2] and other holding X, removing X1 gives [Y,
                        // X2], i returns to 0, and X2 is then found at 1 and removed.
                        i--;
                    }
                }
            }
        }

        /// <summary>
        /// For each incoming parameter, the first local one with the same type and extra id is
        /// removed and the incoming instance is appended, so replaced parameters move to the end of
        /// the list and the list holds other's objects.
        /// </summary>
        public void more(ObjectModification other)
        {
            if (idObject != other.idObject)
            {
                return;
            }

            foreach (UpdateParameter othersParam in other.updateParameters)
            {
                //Update params
                foreach (UpdateParameter myParam in updateParameters)
                {
                    if (othersParam.Type == myParam.Type && othersParam.ExtraId == myParam.ExtraId)
                    {
                        updateParameters.Remove(myParam);
                        // Leaving the foreach right after Remove avoids continuing enumeration
                        // over a modified list, which would throw InvalidOperationException; only
                        // one match is replaced per incoming parameter.
                        break;
                    }
                }
                //Add new params
                updateParameters.Add(othersParam);
            }
        }

        /// <summary>
        /// Matches on type only, so any extra id counts.
        /// </summary>
        public bool hasParam(UpdateParam paramType)
        {
            foreach (UpdateParameter updateParam in updateParameters)
            {
                if (updateParam.Type == paramType)
                {
                    return true;
                }
            }
            return false;
        }

        public override string ToString()
        {
            // Lists each parameter's type and payload length, not the payload bytes.
            string buffer = "Id Object = " + idObject + "\n";
            foreach (UpdateParameter updateParam in updateParameters)
            {
                buffer += "PARAM: " + updateParam.Type + " SIZE=" + updateParam.Payload.Length + "\n";
            }
            return buffer;
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }
    }

}
