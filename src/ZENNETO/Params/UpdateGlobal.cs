/*
 * Global update kinds; its one member changes the interpolation time.
 */
namespace ZENNETO.Params
{
    public enum UpdateGlobal
    {
        CHANGE_INTERPOLATION_TIME
    }
}
