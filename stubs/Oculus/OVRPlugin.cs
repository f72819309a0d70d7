// Stand-in for the headset SDK's OVRPlugin: only the CPU and GPU clock levels the game sets.
// Nothing reads them but tests.
public static class OVRPlugin
{
    public static int cpuLevel;
    public static int gpuLevel;
}
