/*
 * Ten kinds of object or component an update may target, from GameObject to VideoPlayer.
 */
namespace ZENNETO.Params
{
    public enum UpdateObject
    {
        GAMEOBJECT,
        LIGHT,
        CAMERA,
        MATERIAL,
        TEXTMESH,
        PARTICLE_SYSTEM,
        UITEXT,
        UIIMAGE,
        CANVASGROUP,
        VIDEOPLAYER
    }
}
