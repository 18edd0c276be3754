using UnityEngine;

// Caméra VR du client, que les mises à jour du serveur pilotent
public class ClientCameraVR : MonoBehaviour
{
    public static Transform transformStatic;
    public static Camera cameraZENNETO;
    public static float distanceEye;

    void Awake()
    {
        transformStatic = transform;
        cameraZENNETO = GetComponent<Camera>();
    }
}
