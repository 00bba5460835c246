// Placeholders for Risk of Rain 2 namespaces that the mod's files name in using lines and use nothing of.
namespace RoR2.Audio
{
    public class Placeholder
    {
    }
}

namespace RoR2.CharacterAI
{
    public class Placeholder
    {
    }
}

namespace RoR2.EntityLogic
{
    public class Placeholder
    {
    }
}

namespace RoR2.UI
{
    public class Placeholder
    {
    }
}
