/*
 * Gives the number of payload bytes that follow each kind of update, order or global change in a
 * byte message, so a reader can step over or slice each value. getParamSize covers the fixed-size
 * update kinds and throws on any kind it does not list. The two text kinds are recognised only by
 * isVariableParamSize, and their size comes from getVariableParamSize, which reads the length
 * prefix from the buffer itself. A caller therefore checks isVariableParamSize before choosing
 * which size method to call. Orders and global changes have their own lookups.
 */
using UnityEngine;
using ZENNETO.Utils;
using System;

namespace ZENNETO.Params
{
    public class ParamSize
    {
        /// <summary>
        /// Taille des param
        /// </summary>
        public static int getParamSize(UpdateParam typeUpdate)
        {
            // Each kind is matched in turn and the first match returns. A size here must equal the
            // bytes the encoder writes for that value, or every later value in the same buffer is
            // read from the wrong offset.
            if (UpdateParam.LOCAL_POSITION == typeUpdate) return Conf.SIZE_VECTOR3;
            if (UpdateParam.LOCAL_ROTATION == typeUpdate) return Conf.SIZE_QUATERNION;
            if (UpdateParam.LOCAL_SCALE == typeUpdate) return Conf.SIZE_VECTOR3;
            // Boolean flags take SIZE_BOOLEAN bytes, and ByteUtils.boolean writes a bool as a
            // single byte through BitConverter.
            if (UpdateParam.ACTIVE_GO == typeUpdate) return Conf.SIZE_BOOLEAN;
            // The parent change carries more than an id. Its size is one int plus two Vector3
            // sizes and one quaternion size, so its payload bundles four values.
            if (UpdateParam.ID_PARENT_GO == typeUpdate) return Conf.SIZE_INT + Conf.SIZE_VECTOR3 + Conf.SIZE_QUATERNION + Conf.SIZE_VECTOR3;
            // Colors use the quaternion size because ByteUtils.color writes four floats (r, g, b,
            // a), the same count as a quaternion.
            if (UpdateParam.CAMERA_BACKGROUND_COLOR == typeUpdate) return Conf.SIZE_QUATERNION;
            if (UpdateParam.CAMERA_ENABLED == typeUpdate) return Conf.SIZE_BOOLEAN;
            if (UpdateParam.FIELD_OF_VIEW == typeUpdate) return Conf.SIZE_FLOAT;
            if (UpdateParam.NEAR_CLIP_PANE == typeUpdate) return Conf.SIZE_FLOAT;
            if (UpdateParam.FAR_CLIP_PANE == typeUpdate) return Conf.SIZE_FLOAT;
            if (UpdateParam.CLEAR_FLAGS == typeUpdate) return Conf.SIZE_INT;
            if (UpdateParam.CULLING_MASK == typeUpdate) return Conf.SIZE_INT;
            if (UpdateParam.DISTANCE_EYE == typeUpdate) return Conf.SIZE_FLOAT;
            if (UpdateParam.LIGHT_ENABLED == typeUpdate) return Conf.SIZE_BOOLEAN;
            if (UpdateParam.LIGHT_TYPE == typeUpdate) return Conf.SIZE_INT;
            if (UpdateParam.LIGHT_COLOR == typeUpdate) return Conf.SIZE_QUATERNION;
            if (UpdateParam.LIGHT_INTENSITY == typeUpdate) return Conf.SIZE_FLOAT;
            if (UpdateParam.LIGHT_TYPE_SHADOW == typeUpdate) return Conf.SIZE_FLOAT;
            if (UpdateParam.LIGHT_RANGE == typeUpdate) return Conf.SIZE_FLOAT;
            if (UpdateParam.TM_ALIGNMENT == typeUpdate) return Conf.SIZE_INT;
            if (UpdateParam.TM_ANCHOR == typeUpdate) return Conf.SIZE_INT;
            if (UpdateParam.TM_COLOR == typeUpdate) return Conf.SIZE_QUATERNION;
            if (UpdateParam.TM_FONTSIZE == typeUpdate) return Conf.SIZE_INT;
            if (UpdateParam.TM_FONTSTYLE == typeUpdate) return Conf.SIZE_INT;
            if (UpdateParam.TM_FONTSTYLE == typeUpdate) return Conf.SIZE_INT;
            if (UpdateParam.TM_CHARACTERSIZE == typeUpdate) return Conf.SIZE_FLOAT;
            if (UpdateParam.TM_OFFSETZ == typeUpdate) return Conf.SIZE_FLOAT;
            if (UpdateParam.TM_RICHTEXT == typeUpdate) return Conf.SIZE_BOOLEAN;
            if (UpdateParam.TM_LINESPACING == typeUpdate) return Conf.SIZE_FLOAT;
            if (UpdateParam.TM_TABSIZE == typeUpdate) return Conf.SIZE_FLOAT;
            
            if (UpdateParam.UITEXT_ALIGNMENT == typeUpdate) return Conf.SIZE_INT;
            if (UpdateParam.UITEXT_COLOR == typeUpdate) return Conf.SIZE_QUATERNION;
            if (UpdateParam.UITEXT_FONTSIZE == typeUpdate) return Conf.SIZE_INT;
            if (UpdateParam.UITEXT_FONTSTYLE == typeUpdate) return Conf.SIZE_INT;
            if (UpdateParam.UITEXT_LINESPACING == typeUpdate) return Conf.SIZE_FLOAT;
            if (UpdateParam.UITEXT_RICHTEXT == typeUpdate) return Conf.SIZE_BOOLEAN;
            if (UpdateParam.UITEXT_ALIGNBYGEOMETRY == typeUpdate) return Conf.SIZE_BOOLEAN;
            if (UpdateParam.UITEXT_HORIZONTAL_OVERFLOW == typeUpdate) return Conf.SIZE_INT;
            if (UpdateParam.UITEXT_VERTICAL_OVERFLOW == typeUpdate) return Conf.SIZE_INT;

            if (UpdateParam.CANVASGROUP_INTERACTABLE == typeUpdate) return Conf.SIZE_BOOLEAN;
            if (UpdateParam.CANVASGROUP_ALPHA == typeUpdate) return Conf.SIZE_FLOAT;


            if (UpdateParam.PS_START == typeUpdate) return Conf.SIZE_BOOLEAN;
            if (UpdateParam.PS_TIME == typeUpdate) return Conf.SIZE_FLOAT;

            if (UpdateParam.MATERIAL_ENABLE_INSTANCING == typeUpdate) return Conf.SIZE_BOOLEAN;
            if (UpdateParam.MATERIAL_DOUBLE_SIDEDGI == typeUpdate) return Conf.SIZE_BOOLEAN;
            if (UpdateParam.MATERIAL_COLOR_ATTR == typeUpdate) return Conf.SIZE_QUATERNION;
            if (UpdateParam.MATERIAL_FLOAT_ATTR == typeUpdate) return Conf.SIZE_FLOAT;
            if (UpdateParam.MATERIAL_RANGE_ATTR == typeUpdate) return Conf.SIZE_FLOAT;
            if (UpdateParam.MATERIAL_BOOLEAN_ATTR == typeUpdate) return Conf.SIZE_BOOLEAN;
            if (UpdateParam.MATERIAL_VECTOR_ATTR == typeUpdate) return Conf.SIZE_QUATERNION;
            if (UpdateParam.MATERIAL_TEXTURE_ID_ATTR == typeUpdate) return Conf.SIZE_INT;
            // Texture scale and offset are two floats each, which is the layout ByteUtils.vector2
            // writes.
            if (UpdateParam.MATERIAL_TEXTURE_SCALE == typeUpdate) return Conf.SIZE_VECTOR2;
            if (UpdateParam.MATERIAL_TEXTURE_OFFSET == typeUpdate) return Conf.SIZE_VECTOR2;
            
            if (UpdateParam.UIIMAGE_TYPE == typeUpdate) return Conf.SIZE_INT;
            if (UpdateParam.UIIMAGE_PRESERVE_ASPECT == typeUpdate) return Conf.SIZE_BOOLEAN;
            if (UpdateParam.UIIMAGE_ID_SPRITE == typeUpdate) return Conf.SIZE_INT;
            if (UpdateParam.UIIMAGE_ID_MATERIAL == typeUpdate) return Conf.SIZE_INT;
            if (UpdateParam.UIIMAGE_COLOR == typeUpdate) return Conf.SIZE_QUATERNION;

            if (UpdateParam.VIDEOPLAYER_START == typeUpdate) return Conf.SIZE_BOOLEAN;
            // Video time is the only double in this table, and it pairs with
            // ByteUtils.byteToDouble.
            if (UpdateParam.VIDEOPLAYER_TIME == typeUpdate) return Conf.SIZE_DOUBLE;

            // This is reached for any kind not listed above, including TM_TEXT and UITEXT_TEXT, so
            // variable-size kinds must not be passed here.
            throw new Exception("Taille inconnue pour la mise a jour = " + typeUpdate);
        }

        /// <summary>
        /// Detecte les parametres dont les tailles sont variables
        /// </summary>
        public static bool isVariableParamSize(UpdateParam param)
        {
            // Only these two kinds have a size that depends on the data, and they are exactly the
            // kinds getVariableParamSize accepts.
            return param == UpdateParam.TM_TEXT || param == UpdateParam.UITEXT_TEXT;
        }

        /// <summary>
        /// Calcule la taille d'un param à taille variable
        /// </summary>
        public static int getVariableParamSize(UpdateParam param, byte[] bytesArray, int index)
        {
            // index is passed by value, so the advance done by byteToInteger stays local and the
            // caller's position is untouched. The result counts the length prefix plus the text
            // bytes: a prefix holding 6 gives SIZE_INT + 6, the same prefix-plus-bytes layout
            // ByteUtils.encodeString writes.
            if (param == UpdateParam.TM_TEXT) return Conf.SIZE_INT + ByteUtils.byteToInteger(bytesArray, ref index);
            if (param == UpdateParam.UITEXT_TEXT) return Conf.SIZE_INT + ByteUtils.byteToInteger(bytesArray, ref index);


            throw new Exception("Ce n'est pas une taille variable = " + param);
        }

        /// <summary>
        /// The three listed orders carry no payload. An unlisted order only logs a warning and
        /// still returns 0, so a reader continues as if it had no payload, whereas the other
        /// lookups here throw.
        /// </summary>
        public static int getOrderSize(Order typeOrder)
        {
            if (typeOrder == Order.RECALIBRATE_GYRO) return 0;
            if (typeOrder == Order.RESTART_APP) return 0;
            if (typeOrder == Order.KICK_ALL_CLIENTS) return 0;

            Debug.LogWarning("Taille inconnue pour l'ordre = " + typeOrder);

            return 0;
        }

        /// <summary>
        /// Retourne la taille d'un changement global
        /// </summary>
        public static int getGlobalSize(UpdateGlobal globalParam)
        {
            // CHANGE_INTERPOLATION_TIME is the only global change with a known size. It carries
            // one int, and every other value throws.
            if (globalParam == UpdateGlobal.CHANGE_INTERPOLATION_TIME) return Conf.SIZE_INT;
            throw new Exception("Taille inconnue pour le changement global = " + globalParam);
        }

    }
}
