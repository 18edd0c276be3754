/// <summary>
/// Receives connection bytes, initial scene bytes with a bool-and-string callback, and packets to
/// apply.
/// </summary>
public interface ZENNETOReceiverListener
{
    void onConnected(byte[] datas);
    void onInitalSceneReceived(byte[] bytesArray, System.Action<bool, string> callback);
    void applyUpdate(ZENNETO.Models.ZENNETOPacket packet);
}
