/*
 * BepInEx entry point that is loaded after MainPlugin. On Awake it loads the assets, registers the
 * character, and then runs the two burning-attack setup steps, in that order.
 */
using BepInEx;
using NS_KingModUtilities;

namespace NS_Trunks
{
    [BepInDependency(MainPlugin.GUID)]
    [BepInPlugin(GUID, "Trunks", "1.0.0")]
    public class TrunksPlugin : BaseUnityPlugin
    {
        public const string GUID = "com.King.Trunks";

        private void Awake()
        {
            TrunksAssets.LoadAssets();
            TrunksCharacterRegistration.RegisterCharacter();
            BurningAttackSkill.SetupBurningAttackProjectile();
            BurningAttackSkill.SetupBurningAttackProjectile_InvisibleBurn();
            return;
        }
    }
}
