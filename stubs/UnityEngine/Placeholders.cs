// Placeholders for Unity namespaces that the mod's files name in using lines and use nothing of.
namespace Unity
{
    public class Placeholder
    {
    }
}

namespace UnityEngine.PlayerLoop
{
    public class Placeholder
    {
    }
}

namespace UnityEngine.SocialPlatforms
{
    public class Placeholder
    {
    }
}

namespace UnityEngine.UI
{
    public class GridLayoutGroup
    {
    }
}
