/*
 * Loads one asset bundle from the folder of the assembly that holds this class, then caches a set
 * of named prefabs and one material from it in public static fields for other code to read.
 * LoadAssets must run before any of these fields is read, since each stays null until then.
 * Nothing here unloads the bundle or loads the assets a second time.
 */
using System.IO;
using UnityEngine;

namespace NS_Trunks
{
    public static class TrunksAssets
    {
        /// <summary>
        /// A bare file name with no extension, joined to the assembly's folder, so the bundle file
        /// must sit beside the DLL.
        /// </summary>
        public const string BundleFileName = "trunksbundle";

        /// <summary>
        /// Kept after loading. Unity refuses to load the same bundle file again while this one is
        /// still open, and returns null.
        /// </summary>
        public static AssetBundle LocalAssetBundle;

        public static GameObject default_sword_trail;
        public static GameObject light_sword_trail;
        public static GameObject hope_sword_trail;
        public static GameObject LightSwordActivation;
        public static GameObject SwordOfHope_Charge_FX;
        public static GameObject ShiningSwordAttack_Explode_FX;
        public static GameObject BurningAttackProjectileGO;
        public static GameObject BurningAttackExplosionFX;
        public static GameObject ChangeTheFuture_Explode_FX;
        public static GameObject HeatDomeAttackChargeFX;
        public static GameObject HeatDomeAttackFX;
        public static GameObject MasenkoChargeFX;
        public static GameObject MasenkoFX;
        public static GameObject Aura_PowerUp_FX;

        public static Material TRX_COL_Pink;

        public static void LoadAssets()
        {
            string pluginDirectory = Path.GetDirectoryName(typeof(TrunksAssets).Assembly.Location);
            // AssetBundle.LoadFromFile returns null if the file is missing or unreadable, and
            // every LoadAsset call below would then throw a NullReferenceException.
            LocalAssetBundle = AssetBundle.LoadFromFile(Path.Combine(pluginDirectory, BundleFileName));

            // Each string must match an asset's name in the bundle. A name that is not found gives
            // null rather than an error, so a typo only shows up where that field is used.
            default_sword_trail = LocalAssetBundle.LoadAsset<GameObject>("default_sword_trail");
            light_sword_trail = LocalAssetBundle.LoadAsset<GameObject>("light_sword_trail");
            hope_sword_trail = LocalAssetBundle.LoadAsset<GameObject>("hope_sword_trail");
            LightSwordActivation = LocalAssetBundle.LoadAsset<GameObject>("LightSwordActivation");
            SwordOfHope_Charge_FX = LocalAssetBundle.LoadAsset<GameObject>("SwordOfHope_Charge_FX");
            ShiningSwordAttack_Explode_FX = LocalAssetBundle.LoadAsset<GameObject>("ShiningSwordAttack_Explode_FX");
            BurningAttackProjectileGO = LocalAssetBundle.LoadAsset<GameObject>("BurningAttackProjectileGO");
            BurningAttackExplosionFX = LocalAssetBundle.LoadAsset<GameObject>("BurningAttackExplosionFX");
            ChangeTheFuture_Explode_FX = LocalAssetBundle.LoadAsset<GameObject>("ChangeTheFuture_Explode_FX");
            HeatDomeAttackChargeFX = LocalAssetBundle.LoadAsset<GameObject>("HeatDomeAttackChargeFX");
            HeatDomeAttackFX = LocalAssetBundle.LoadAsset<GameObject>("HeatDomeAttackFX");
            MasenkoChargeFX = LocalAssetBundle.LoadAsset<GameObject>("MasenkoChargeFX");
            MasenkoFX = LocalAssetBundle.LoadAsset<GameObject>("MasenkoFX");
            Aura_PowerUp_FX = LocalAssetBundle.LoadAsset<GameObject>("Aura_PowerUp_FX");

            TRX_COL_Pink = LocalAssetBundle.LoadAsset<Material>("TRX_COL_Pink");
            return;
        }
    }
}
