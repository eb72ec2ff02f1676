// Stand-in for the namespace UnityEngine.Experimental.GlobalIllumination (light baking data, NOT
// rebuilt). Board.cs imports it and uses nothing from it; it holds one enum only so that it exists,
// and no type whose name the game uses (no LightType).
namespace UnityEngine.Experimental.GlobalIllumination
{
    public enum FalloffType { InverseSquared, InverseSquaredNoRangeAttenuation, Linear, Legacy, Undefined }
}
