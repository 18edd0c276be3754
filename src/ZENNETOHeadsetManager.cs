/*
 * Detects once which headset or phone the app runs on and turns on the matching XR device. The
 * first call to initHeadsetManager, from OnEnable or from any public static method, stores the
 * first ZENNETOHeadsetManager found and the detected Device in static fields, and every later call
 * returns at once. Detection itself calls loadVRApi when the device counts as a native headset;
 * loadVRApi loads Daydream or Oculus by name and sends every other device to a Cardboard coroutine
 * run on the stored instance. unloadVRApi turns XR off again only for devices that are not native
 * headsets.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.XR;

public class ZENNETOHeadsetManager : MonoBehaviour
{

    public enum Device
    {
        UNKNOWN,
        ANDROID_SMARTPHONE,
        APPLE_SMARTPHONE,
        OCULUS_GO,
        OCULUS_RIFT,
        VIVE_FOCUS,
        DAYDREAM
    }
    
    private static Device device; //current device
    private static ZENNETOHeadsetManager instance;

    // Use this for initialization
    void OnEnable()
    {
        initHeadsetManager();
    }

    //Set the device
    private static void initHeadsetManager()
    {
        if(instance != null)
        {
            return;
        }
        // Assigned before detection so the loadVRApi call at the end, which calls back into this
        // method, returns at once instead of detecting again. Throws if no ZENNETOHeadsetManager
        // is loaded, since it takes index 0.
        instance = Resources.FindObjectsOfTypeAll<ZENNETOHeadsetManager>()[0];
        
        

        // Order matters: the Oculus checks come first, then the loaded XR device name, then the
        // bare platform, so a Daydream phone is not reported as a plain Android smartphone.
        if (OVRPlugin.GetSystemHeadsetType() == OVRPlugin.SystemHeadset.Oculus_Go)
        {
            device = Device.OCULUS_GO;
        }
        else if (OVRPlugin.GetSystemHeadsetType().ToString().Contains("Rift"))
        {
            device = Device.OCULUS_RIFT;
        }
        else if (XRSettings.loadedDeviceName.Contains("daydream"))
        {
            device = Device.DAYDREAM;
        }
        else if (Application.platform == RuntimePlatform.Android)
        {
            device = Device.ANDROID_SMARTPHONE;
        }
        else if (Application.platform == RuntimePlatform.IPhonePlayer)
        {
            device = Device.APPLE_SMARTPHONE;
        }
        else
        {
            device = Device.UNKNOWN;
        }


        Debug.Log("Device type= "+ device+ " , Application.platform="+ Application.platform);

        
        
        if (isTheCurrentDeviceANativeVRHeadset())
        {
            loadVRApi();
        }
    }

    /// <summary>
    /// Reads device without calling initHeadsetManager, so it returns false before detection has
    /// run.
    /// </summary>
    internal static bool isMobile()
    {
        return device == Device.ANDROID_SMARTPHONE || device == Device.APPLE_SMARTPHONE;
    }

    //initHeadsetManager if need then get the device
    public static Device getCurrentDevice()
    {
        initHeadsetManager();
        return device;
    }


    //load and enable the correct VR service depends on the device
    public static void loadVRApi()
    {

        initHeadsetManager();

        XRSettings.enabled = true;

        // Every device other than Daydream and Oculus Go, including UNKNOWN, falls through to the
        // Cardboard branch.
        switch (device)
        {
            case Device.DAYDREAM:
                XRSettings.LoadDeviceByName("daydream");
                Debug.Log("Daydream XRSettings loaded");
                
                break;

            case Device.OCULUS_GO:
                XRSettings.LoadDeviceByName("Oculus");
                Debug.Log("Oculus XRSettings loaded");
                break;

            default:
                 // Cardboard loads through a coroutine on the stored instance, so the log below
                 // prints before loading has finished.
                 instance.StartCoroutine(instance.loadCarboard());
                Debug.Log("Cardboard XRSettings loaded");

                break;
        }

        

    }

    //unload and disable the VR service if the current device is not a native VR headset
    public static void unloadVRApi()
    {
        initHeadsetManager();

        // Native headsets keep XR on; the frame rate is set in both cases.
        if (!isTheCurrentDeviceANativeVRHeadset() )
        {
            XRSettings.LoadDeviceByName("None");
            XRSettings.enabled = false;
            
        }
        Debug.Log("On fixe le FPS aptrès avoir déchargé");
        Application.targetFrameRate = Conf.FPS_CIBLE;
    }



    public static bool isTheCurrentDeviceANativeVRHeadset()
    {
        // Checked before detection, so in the editor or a desktop player this is false even when a
        // Rift is attached.
        if (!supportsVR())
        {
            return false;
        }
        initHeadsetManager();

        return getCurrentDevice() == Device.OCULUS_GO ||
                getCurrentDevice() == Device.OCULUS_RIFT ||
                getCurrentDevice() == Device.DAYDREAM ||
                getCurrentDevice() == Device.VIVE_FOCUS;
    }



    //load the VR service for cardboard
    IEnumerator loadCarboard()
    {
        if (XRSettings.loadedDeviceName != "Cardboard")
        {
            // LoadDeviceByName takes effect at the end of the frame, so enabling XR waits one
            // frame; if Cardboard is already loaded, only the frame rate is set.
            XRSettings.LoadDeviceByName("Cardboard");
            yield return null;
            XRSettings.enabled = true;
        }
        Debug.Log("On fixe le FPS aptrès avoir chargé cardboard");
        Application.targetFrameRate = Conf.FPS_CIBLE;


    }

    //@return if the app is running on unity editor, then it will return true
    public static bool isEditor()
    {
        return Application.platform == RuntimePlatform.LinuxEditor ||
                Application.platform == RuntimePlatform.WindowsEditor ||
                Application.platform == RuntimePlatform.OSXEditor;
    }

    //@return if the current platform is compatible with the VR services
    public static bool supportsVR()
    {
        // Any platform outside the three editors and the three desktop players counts as
        // VR-capable.
        if(isEditor() || 
            Application.platform == RuntimePlatform.WindowsPlayer ||
            Application.platform == RuntimePlatform.LinuxPlayer ||
            Application.platform == RuntimePlatform.OSXPlayer

            )
        {
            return false;
        }
        return true;
    }

}
