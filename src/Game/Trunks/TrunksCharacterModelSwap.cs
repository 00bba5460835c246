/*
 * Fills in Trunks-specific details for the shared model swap base: the prefab from the local asset
 * bundle, two skins, eyebrow material slots, a turn and voice line for the display model, and a
 * hair colour per skin.
 */
using NS_KingModUtilities;
using UnityEngine;

namespace NS_Trunks
{
    public class TrunksCharacterModelSwap : CharacterModelSwapBase
    {

        protected override GameObject GetCharacterAssetPrefab()
        {
            return TrunksAssets.LocalAssetBundle.LoadAsset<GameObject>(TrunksCharacterRegistration.CharacterAssetPrefabName);
        }

        private void Start()
        {
            // Set before InitCharacterModel runs.
            m_skinCount = 2;
            base.InitCharacterModel(CharacterModDataManager.GetCharacterNameData(TrunksCharacterRegistration.CharacterName));
            return;
        }

        protected override void SetEyebrowMaterial(Material newMat)
        {
            if (m_faceRenderer)
            {
                // Renderer.materials hands back a copy, so the edited array must be written back
                // through SetMaterials; the renderer needs at least two materials or indexing
                // fails.
                Material[] mats = m_faceRenderer.materials;
                mats[0] = newMat;
                mats[1] = newMat;

                m_faceRenderer.SetMaterials(mats, mats.Length);
            }
            return;
        }

        protected override void OnDisplayModelEnter()
        {
            base.OnDisplayModelEnter();
            // Multiplying on the right turns the model 45 degrees about its own vertical axis, on
            // top of the base rotation.
            transform.rotation *= Quaternion.Euler(0f, -45f, 0f);
            MainPlugin.PlayVoiceSoundEvent(gameObject, TrunksSounds.trx_select_voice);
            return;
        }
        protected override void InitAdditionalParts(Transform currentSkinTransform)
        {
            return;
        }

        protected override Material GetDefaultHairMaterial()
        {
            switch (GetCurrentSkinID())
            {
                case 0:
                // Skin 0 and any unlisted ID fall back to light blue.
                default:
                    return BaseAssets.COL_LightBlue;
                case 1:
                    return TrunksAssets.TRX_COL_Pink;
            }
        }
    }
}
