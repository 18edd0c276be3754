/*
 * Checks how ZENNETOHeadsetManager picks and loads a VR device from OVRPlugin.systemHeadset and
 * Application.platform. Each test starts from a fresh scene with XR off and no device loaded.
 */
using UnityEngine;
using UnityEngine.XR;
using Xunit;

public class HeadsetTests
{
    /// <summary>
    /// With None as the default, the device counts as a phone on the default Android platform.
    /// </summary>
    private static void sceneWithManager(OVRPlugin.SystemHeadset headset = OVRPlugin.SystemHeadset.None)
    {
        Scene.reset();
        OVRPlugin.systemHeadset = headset;
        XRSettings.enabled = false;
        XRSettings.LoadDeviceByName("");
        new GameObject().AddComponent<ZENNETOHeadsetManager>();
    }

    [Fact]
    public void aPhoneGetsCardboardThroughACoroutine()
    {
        sceneWithManager();
        Assert.Equal(ZENNETOHeadsetManager.Device.ANDROID_SMARTPHONE, ZENNETOHeadsetManager.getCurrentDevice());
        Assert.False(XRSettings.enabled);

        ZENNETOHeadsetManager.loadVRApi();
        Assert.Equal("Cardboard", XRSettings.loadedDeviceName);
        // Cardboard is loaded at once but enabled only after a frame, because the manager enables
        // it in a coroutine.
        Engine.Frame();
        Assert.True(XRSettings.enabled);
        Assert.Equal(Conf.FPS_CIBLE, Application.targetFrameRate);

        ZENNETOHeadsetManager.unloadVRApi();
        Assert.False(XRSettings.enabled);
    }

    [Fact]
    public void anOculusGoLoadsItsApiAtOnceAndKeepsIt()
    {
        sceneWithManager(OVRPlugin.SystemHeadset.Oculus_Go);

        Assert.True(ZENNETOHeadsetManager.isTheCurrentDeviceANativeVRHeadset());
        Assert.Equal("Oculus", XRSettings.loadedDeviceName);
        ZENNETOHeadsetManager.unloadVRApi();
        // A native headset keeps XR on even after unloadVRApi.
        Assert.True(XRSettings.enabled);
    }

    [Fact]
    public void theEditorIsNoVRPlatform()
    {
        sceneWithManager();
        Application.platform = RuntimePlatform.LinuxEditor;
        Assert.False(ZENNETOHeadsetManager.supportsVR());
        Assert.False(ZENNETOHeadsetManager.isTheCurrentDeviceANativeVRHeadset());
    }
}
