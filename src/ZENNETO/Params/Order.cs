/*
 * Names three orders: gyro recalibration, app restart and kicking all clients.
 */
namespace ZENNETO.Params
{
    public enum Order
    {
        RECALIBRATE_GYRO,
        RESTART_APP,
        KICK_ALL_CLIENTS
    }
}
