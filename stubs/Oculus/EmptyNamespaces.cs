// Stand-ins for two namespaces of Unity's standard asset packages that the game only names in a
// `using` directive (UnityStandardAssets.CrossPlatformInput in BowController,
// VRStandardAssets.Showcase in Tower and TowerSpot) and uses nothing from. A namespace exists for
// the compiler only if it holds a type, so each holds one empty public placeholder.
namespace UnityStandardAssets.CrossPlatformInput
{
    public static class CrossPlatformInputPlaceholder { }
}

namespace VRStandardAssets.Showcase
{
    public static class ShowcasePlaceholder { }
}
