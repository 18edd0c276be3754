// Stand-in for the Oculus SDK's OVRPlugin (a device): answers that no headset is there, unless a
// test sets another one.
public static class OVRPlugin
{
    public enum SystemHeadset
    {
        None,
        Oculus_Go,
        Rift_CV1
    }

    public static SystemHeadset systemHeadset = SystemHeadset.None;

    public static SystemHeadset GetSystemHeadsetType()
    {
        return systemHeadset;
    }
}
