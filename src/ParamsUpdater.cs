/*
 * Applies binary update messages to scene objects that are already registered by id in the
 * ReceiverUtils lookup tables. Each static method looks up its target component by id and picks
 * one property using the UpdateParam selector. It then decodes that property's value from the
 * start of the byte payload, using ByteUtils readers that share a cursor. Transform changes on
 * game objects go through InterpolatorManager instead of being written directly. Camera updates
 * target the static ClientCameraVR camera rather than a looked-up object.
 */
using System;
using UnityEngine.Events;
using UnityEngine;
using ZENNETO.Params;
using ZENNETO.Utils;
using ZENNETO.Core;


public class ParamsUpdater {

    /// <summary>
    /// Returns at once when the material id is unknown. Most other methods index their table
    /// without this check, so they depend on the id having been registered earlier.
    /// </summary>
    public static void updateMaterial(byte[] bytes, int idObject, ZENNETO.Params.UpdateParam type, short extraId) {

        // Read cursor into the payload; each ByteUtils call reads at pos and advances it through
        // ref, so the value always starts at byte 0.
        int pos = 0;

        if(!ReceiverUtils.materials.ContainsKey(idObject)) return;
        Material mat = ReceiverUtils.materials[idObject];

        // These two flags are material-wide settings with no shader property name, so extraId is
        // not used for them.
        if(type == ZENNETO.Params.UpdateParam.MATERIAL_ENABLE_INSTANCING) mat.enableInstancing = ByteUtils.byteToBoolean(bytes, ref pos);
        else if(type == ZENNETO.Params.UpdateParam.MATERIAL_DOUBLE_SIDEDGI) mat.doubleSidedGI = ByteUtils.byteToBoolean(bytes, ref pos);
        else {
            // Turns extraId into the shader property name. The same name is used by whichever
            // setter below matches the selector.
            String name = PropertiesUtils.getName(extraId);
            // Range attributes are sent as plain floats and are set exactly like float attributes.
            if(type == ZENNETO.Params.UpdateParam.MATERIAL_COLOR_ATTR) mat.SetColor(name, ByteUtils.byteToColor(bytes, ref pos));
            else if(type == ZENNETO.Params.UpdateParam.MATERIAL_FLOAT_ATTR) mat.SetFloat(name, ByteUtils.byteToFloat(bytes, ref pos));
            else if(type == ZENNETO.Params.UpdateParam.MATERIAL_RANGE_ATTR) mat.SetFloat(name, ByteUtils.byteToFloat(bytes, ref pos));
            else if(type == ZENNETO.Params.UpdateParam.MATERIAL_BOOLEAN_ATTR) {
                // Boolean attributes become shader keywords rather than property values: true
                // enables the keyword with this name and false disables it.
                if(ByteUtils.byteToBoolean(bytes, ref pos)) mat.EnableKeyword(name);
                else mat.DisableKeyword(name);
            } else if(type == ZENNETO.Params.UpdateParam.MATERIAL_VECTOR_ATTR) mat.SetVector(name, ByteUtils.byteToVector4(bytes, ref pos));
            else if(type == ZENNETO.Params.UpdateParam.MATERIAL_TEXTURE_ID_ATTR) {
                // The payload carries a texture id, not texture data, and the id is resolved
                // through ReceiverUtils.textures.
                int idTexture = ByteUtils.byteToInteger(bytes, ref pos);
                // An unknown texture id leaves the material's current texture unchanged.
                if(ReceiverUtils.textures.ContainsKey(idTexture)) mat.SetTexture(name, ReceiverUtils.textures[idTexture]);
            }
            else if(type == ZENNETO.Params.UpdateParam.MATERIAL_TEXTURE_SCALE) mat.SetTextureScale(name, ByteUtils.byteToVector2(bytes, ref pos));
            else if(type == ZENNETO.Params.UpdateParam.MATERIAL_TEXTURE_OFFSET) mat.SetTextureOffset(name, ByteUtils.byteToVector2(bytes, ref pos));
        }
    }

    /// <summary>
    /// Handles seeking and play/stop for a registered particle system. Only the two selectors below
    /// have any effect; others are ignored.
    /// </summary>
    public static void updateParticleSystem(byte[] bytes, int idObject, ZENNETO.Params.UpdateParam type) {

        int pos = 0;

        // Indexed without a ContainsKey guard, so idObject must already be in particuleSystems.
        ParticleSystem ps = ReceiverUtils.particuleSystems[idObject];
        
        if(type == ZENNETO.Params.UpdateParam.PS_TIME) ps.time = ByteUtils.byteToFloat(bytes, ref pos);
        else if(type == ZENNETO.Params.UpdateParam.PS_START) {
            // A single boolean drives playback: true calls Play and false calls Stop.
            if(ByteUtils.byteToBoolean(bytes, ref pos)) ps.Play();
            else ps.Stop();
        }
    }

    /// <summary>
    /// Handles seeking and play/stop for a registered video player, mirroring updateParticleSystem.
    /// </summary>
    public static void updateVideoPlayer(byte[] bytes, int idObject, ZENNETO.Params.UpdateParam type) {

        int pos = 0;

        UnityEngine.Video.VideoPlayer vp = ReceiverUtils.videoPlayers[idObject];
        
        // Video time is decoded as a double, while particle system time is read as a float, so
        // senders must use the matching width.
        if(type == ZENNETO.Params.UpdateParam.VIDEOPLAYER_TIME) vp.time = ByteUtils.byteToDouble(bytes, ref pos);
        else if(type == ZENNETO.Params.UpdateParam.VIDEOPLAYER_START) {
            if(ByteUtils.byteToBoolean(bytes, ref pos)) vp.Play();
            else vp.Stop();
        }
    }

    /// <summary>
    /// idObject is never read here; every branch writes to the static ClientCameraVR state, so
    /// there is effectively one remote-controlled camera.
    /// </summary>
    public static void updateCamera(byte[] bytes, int idObject, ZENNETO.Params.UpdateParam type) {

        int pos = 0;

        if(type == ZENNETO.Params.UpdateParam.CAMERA_ENABLED) {
            ClientCameraVR.cameraZENNETO.enabled = ByteUtils.byteToBoolean(bytes, ref pos);
        } else if(type == ZENNETO.Params.UpdateParam.FIELD_OF_VIEW) {
            ClientCameraVR.cameraZENNETO.fieldOfView = ByteUtils.byteToFloat(bytes, ref pos);
        } else if(type == ZENNETO.Params.UpdateParam.NEAR_CLIP_PANE) {
            ClientCameraVR.cameraZENNETO.nearClipPlane = ByteUtils.byteToFloat(bytes, ref pos);
        } else if(type == ZENNETO.Params.UpdateParam.FAR_CLIP_PANE) {
            ClientCameraVR.cameraZENNETO.farClipPlane = ByteUtils.byteToFloat(bytes, ref pos);
        } else if(type == ZENNETO.Params.UpdateParam.CLEAR_FLAGS) {
            // The integer is cast straight to Unity's CameraClearFlags, so the sender must use
            // Unity's numeric enum values.
            ClientCameraVR.cameraZENNETO.clearFlags = (CameraClearFlags)ByteUtils.byteToInteger(bytes, ref pos);
        } else if(type == ZENNETO.Params.UpdateParam.CULLING_MASK) {
            // The integer is used as the camera's layer bitmask, so bit n selects layer n.
            ClientCameraVR.cameraZENNETO.cullingMask = ByteUtils.byteToInteger(bytes, ref pos);
        } else if(type == ZENNETO.Params.UpdateParam.DISTANCE_EYE) {
            // This value is stored on ClientCameraVR itself rather than on the camera component.
            ClientCameraVR.distanceEye = ByteUtils.byteToFloat(bytes, ref pos);
        } else if(type == ZENNETO.Params.UpdateParam.CAMERA_BACKGROUND_COLOR) {
            ClientCameraVR.cameraZENNETO.backgroundColor = ByteUtils.byteToColor(bytes, ref pos);
        }
    }

    /// <summary>
    /// Updates a registered light, indexed by idLight without an existence check.
    /// </summary>
    public static void updateLight(byte[] bytes, int idLight, ZENNETO.Params.UpdateParam type) {

        int pos = 0;

        Light l = ReceiverUtils.lights[idLight];
        
        // The shadow mode further down is read as a float and truncated to int before the
        // LightShadows cast, so a payload of 1.0 or 1.9 both yield 1.
        if(type == ZENNETO.Params.UpdateParam.LIGHT_ENABLED) l.enabled = ByteUtils.byteToBoolean(bytes, ref pos);
        else if(type == ZENNETO.Params.UpdateParam.LIGHT_TYPE) l.type = (LightType)ByteUtils.byteToInteger(bytes, ref pos);
        else if(type == ZENNETO.Params.UpdateParam.LIGHT_COLOR) l.color = ByteUtils.byteToColor(bytes, ref pos);
        else if(type == ZENNETO.Params.UpdateParam.LIGHT_INTENSITY) l.intensity = ByteUtils.byteToFloat(bytes, ref pos);
        else if(type == ZENNETO.Params.UpdateParam.LIGHT_RANGE) l.range = ByteUtils.byteToFloat(bytes, ref pos);
        else if(type == ZENNETO.Params.UpdateParam.LIGHT_TYPE_SHADOW) l.shadows = (LightShadows)(int)ByteUtils.byteToFloat(bytes, ref pos);
    }

    /// <summary>
    /// Updates transform, activity or parent of a registered game object. An unrecognised selector
    /// logs a warning instead of being silently ignored.
    /// </summary>
    public static void updateGameObject(byte[] bytes, int idObject, ZENNETO.Params.UpdateParam type) {

        int pos = 0;

        // An unknown object id is dropped without any warning.
        if(!ReceiverUtils.gameobjects.ContainsKey(idObject)) return;
        GameObject go = ReceiverUtils.gameobjects[idObject];
        
        // Position, rotation and scale targets are handed to InterpolatorManager with the decoded
        // value instead of being assigned to the transform here.
        if(type == ZENNETO.Params.UpdateParam.LOCAL_POSITION) InterpolatorManager.addObject(InterpolatorManager.TYPE.LOCAL_POSITION, go, ByteUtils.byteToVector3(bytes, ref pos));
        else if(type == ZENNETO.Params.UpdateParam.LOCAL_ROTATION) InterpolatorManager.addObject(InterpolatorManager.TYPE.LOCAL_ROTATION, go, ByteUtils.byteToQuaternion(bytes, ref pos));
        else if(type == ZENNETO.Params.UpdateParam.LOCAL_SCALE) InterpolatorManager.addObject(InterpolatorManager.TYPE.LOCAL_SCALE, go, ByteUtils.byteToVector3(bytes, ref pos));
        else if(type == ZENNETO.Params.UpdateParam.ACTIVE_GO) go.SetActive(ByteUtils.byteToBoolean(bytes, ref pos));
        else if(type == ZENNETO.Params.UpdateParam.MESH_RENDERER_ID || type == ZENNETO.Params.UpdateParam.SPRITE_RENDERER_ID) {
        } else if(type == ZENNETO.Params.UpdateParam.ID_PARENT_GO) {
            // Reparenting payload layout, in read order: int parent id, Vector3 local position,
            // Quaternion local rotation, Vector3 local scale.
            int idParentGo = ByteUtils.byteToInteger(bytes, ref pos);
            // A parent id of -1, or one not in the table, keeps the current parent, but the local
            // transform below is still applied.
            if(idParentGo != -1 && ReceiverUtils.gameobjects.ContainsKey(idParentGo)) go.transform.SetParent(ReceiverUtils.gameobjects[idParentGo].transform);
            // The local values are assigned after reparenting so they are relative to the new
            // parent. The reads must stay in this order because pos advances with each one.
            go.transform.localPosition = ByteUtils.byteToVector3(bytes, ref pos);
            go.transform.localRotation = ByteUtils.byteToQuaternion(bytes, ref pos);
            go.transform.localScale = ByteUtils.byteToVector3(bytes, ref pos);
        } else Debug.LogWarning("type demandé non existant");
    }

    /// <summary>
    /// Updates a registered TextMesh; integer fields are cast directly to the matching Unity enums.
    /// </summary>
    public static void updateTextMesh(byte[] bytes, int idObject, ZENNETO.Params.UpdateParam type) {

        int pos = 0;

        TextMesh tm = ReceiverUtils.textMeshes[idObject];
        
        // TextMesh alignment uses TextAlignment, while UI text alignment uses TextAnchor.
        if(type == ZENNETO.Params.UpdateParam.TM_ALIGNMENT) tm.alignment = (TextAlignment)ByteUtils.byteToInteger(bytes, ref pos);
        else if(type == ZENNETO.Params.UpdateParam.TM_ANCHOR) tm.anchor = (TextAnchor)ByteUtils.byteToInteger(bytes, ref pos);
        else if(type == ZENNETO.Params.UpdateParam.TM_TEXT) tm.text = ByteUtils.byteToString(bytes, ref pos);
        else if(type == ZENNETO.Params.UpdateParam.TM_COLOR) tm.color = ByteUtils.byteToColor(bytes, ref pos);
        else if(type == ZENNETO.Params.UpdateParam.TM_FONTSIZE) tm.fontSize = ByteUtils.byteToInteger(bytes, ref pos);
        else if(type == ZENNETO.Params.UpdateParam.TM_FONTSTYLE) tm.fontStyle = (FontStyle)ByteUtils.byteToInteger(bytes, ref pos);
        else if(type == ZENNETO.Params.UpdateParam.TM_CHARACTERSIZE) tm.characterSize = ByteUtils.byteToFloat(bytes, ref pos);
        else if(type == ZENNETO.Params.UpdateParam.TM_OFFSETZ) tm.offsetZ = ByteUtils.byteToFloat(bytes, ref pos);
        else if(type == ZENNETO.Params.UpdateParam.TM_RICHTEXT) tm.richText = ByteUtils.byteToBoolean(bytes, ref pos);
        else if(type == ZENNETO.Params.UpdateParam.TM_LINESPACING) tm.lineSpacing = ByteUtils.byteToFloat(bytes, ref pos);
        else if(type == ZENNETO.Params.UpdateParam.TM_TABSIZE) tm.tabSize = ByteUtils.byteToFloat(bytes, ref pos);
    }

    /// <summary>
    /// Updates a registered UI Text component; same decoding pattern as updateTextMesh.
    /// </summary>
    public static void updateUIText(byte[] bytes, int idObject, ZENNETO.Params.UpdateParam type) {

        int pos = 0;

        UnityEngine.UI.Text t = ReceiverUtils.texts[idObject];
        
        // Unity's TextAnchor value is sent as an integer, so it covers both horizontal and
        // vertical placement.
        if(type == ZENNETO.Params.UpdateParam.UITEXT_ALIGNMENT) t.alignment = (TextAnchor)ByteUtils.byteToInteger(bytes, ref pos);
        else if(type == ZENNETO.Params.UpdateParam.UITEXT_TEXT) t.text = ByteUtils.byteToString(bytes, ref pos);
        else if(type == ZENNETO.Params.UpdateParam.UITEXT_COLOR) t.color = ByteUtils.byteToColor(bytes, ref pos);
        else if(type == ZENNETO.Params.UpdateParam.UITEXT_FONTSIZE) t.fontSize = ByteUtils.byteToInteger(bytes, ref pos);
        else if(type == ZENNETO.Params.UpdateParam.UITEXT_FONTSTYLE) t.fontStyle = (FontStyle)ByteUtils.byteToInteger(bytes, ref pos);
        else if(type == ZENNETO.Params.UpdateParam.UITEXT_LINESPACING) t.lineSpacing = ByteUtils.byteToFloat(bytes, ref pos);
        else if(type == ZENNETO.Params.UpdateParam.UITEXT_RICHTEXT) t.supportRichText = ByteUtils.byteToBoolean(bytes, ref pos);
        else if(type == ZENNETO.Params.UpdateParam.UITEXT_ALIGNBYGEOMETRY) t.alignByGeometry = ByteUtils.byteToBoolean(bytes, ref pos);
        else if(type == ZENNETO.Params.UpdateParam.UITEXT_HORIZONTAL_OVERFLOW) t.horizontalOverflow = (HorizontalWrapMode)ByteUtils.byteToInteger(bytes, ref pos);
        else if(type == ZENNETO.Params.UpdateParam.UITEXT_VERTICAL_OVERFLOW) t.verticalOverflow = (VerticalWrapMode)ByteUtils.byteToInteger(bytes, ref pos);
    }

    /// <summary>
    /// Updates a registered UI Image. Sprites and materials are referenced by id into other
    /// ReceiverUtils tables.
    /// </summary>
    public static void updateUIImage(byte[] bytes, int idObject, ZENNETO.Params.UpdateParam type) {

        int pos = 0;

        UnityEngine.UI.Image img = ReceiverUtils.images[idObject];
        
        if(type == ZENNETO.Params.UpdateParam.UIIMAGE_TYPE) img.type = (UnityEngine.UI.Image.Type)ByteUtils.byteToInteger(bytes, ref pos);
        else if(type == ZENNETO.Params.UpdateParam.UIIMAGE_PRESERVE_ASPECT) img.preserveAspect = ByteUtils.byteToBoolean(bytes, ref pos);
        else if(type == ZENNETO.Params.UpdateParam.UIIMAGE_ID_SPRITE) {
            // The sprite is sent as an id, not image data.
            int idSprite = ByteUtils.byteToInteger(bytes, ref pos);
            // An unknown sprite id leaves the current sprite in place.
            if(ReceiverUtils.sprites.ContainsKey(idSprite)) img.sprite = ReceiverUtils.sprites[idSprite];
        }
        else if(type == ZENNETO.Params.UpdateParam.UIIMAGE_ID_MATERIAL) {
            int idMat = ByteUtils.byteToInteger(bytes, ref pos);
            // The material comes from the same table that updateMaterial edits by id; an unknown
            // id is ignored.
            if(ReceiverUtils.materials.ContainsKey(idMat)) img.material = ReceiverUtils.materials[idMat];
        }
        else if(type == ZENNETO.Params.UpdateParam.UIIMAGE_COLOR) img.color = ByteUtils.byteToColor(bytes, ref pos);
    }

    /// <summary>
    /// Updates a registered CanvasGroup's interactable flag or alpha.
    /// </summary>
    public static void updateCanvasGroup(byte[] bytes, int idObject, ZENNETO.Params.UpdateParam type) {

        int pos = 0;

        UnityEngine.CanvasGroup cg = ReceiverUtils.canvasGroups[idObject];

        // Alpha is a float; values outside 0 to 1 are passed to the CanvasGroup unchanged.
        if(type == ZENNETO.Params.UpdateParam.CANVASGROUP_INTERACTABLE) cg.interactable = ByteUtils.byteToBoolean(bytes, ref pos);
        else if(type == ZENNETO.Params.UpdateParam.CANVASGROUP_ALPHA) cg.alpha = ByteUtils.byteToFloat(bytes, ref pos);
    }
}
