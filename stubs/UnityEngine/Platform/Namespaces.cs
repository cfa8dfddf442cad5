// Stand-in for UnityEngine.Analytics and UnityEngine.SocialPlatforms: the scripts import them and use nothing from them.
namespace UnityEngine.Analytics
{
}

namespace UnityEngine.SocialPlatforms
{
}
