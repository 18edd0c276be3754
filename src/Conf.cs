/*
 * Constantes partagées par le client : ports, types de messages envoyés au serveur, tailles des
 * types tels que BitConverter les écrit, et paramètres de la détection du serveur.
 */
public static class Conf
{
    public const int PORT_TCP_CALLBACK_CLIENT = 47001;
    public const int PORT_UDP_UPDATE_SCENE = 47002;
    public const int PORT_UDP_CALLBACK_CLIENT = 47003;
    public const int PORT_UDP_DISCOVERY = 47004;

    public const short RECEIVER_HAS_CRITICAL_ERROR = 1;
    public const short RECEIVER_NEED_RETRIEVE_PACKET = 2;
    public const short RECEIVER_SEND_QUATERNION = 3;

    public const int SIZE_BOOLEAN = 1;
    public const int SIZE_CHAR = 2;
    public const int SIZE_SHORT = 2;
    public const int SIZE_INT = 4;
    public const int SIZE_FLOAT = 4;
    public const int SIZE_LONG = 8;
    public const int SIZE_DOUBLE = 8;
    public const int SIZE_VECTOR2 = 2 * SIZE_FLOAT;
    public const int SIZE_VECTOR3 = 3 * SIZE_FLOAT;
    public const int SIZE_QUATERNION = 4 * SIZE_FLOAT;

    public const int FPS_CIBLE = 60;

    // Détection : le client envoie la clé, le serveur répond par le message attendu
    public const int DISCOVERY_TIMEOUT = 1000;
    public const string DISCOVERY_MESSAGE_KEY = "VR_CLIENT_DISCOVERY";
    public const string DISCOVERY_MESSAGE_ANSWER = "VR_GAME_SERVER";
}
