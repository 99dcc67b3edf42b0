// Stand-in for Unity Ads (UnityEngine.Advertisements), an ad service that is not rebuilt. Files in
// the build import the namespace and call nothing in it yet.
namespace UnityEngine.Advertisements
{
    public static class Advertisement
    {
    }
}
