/*
 * Holds sound event IDs as unsigned 32-bit constants for code elsewhere to post; nothing here
 * plays a sound.
 */
namespace NS_Trunks
{
    //Wwise event IDs: the 32-bit FNV-1 hash of each event's lower-case name
    public static class TrunksSounds
    {
        /// <summary>
        /// The uint type and U suffix are needed because several IDs, such as 4004858267 a few
        /// lines down, exceed int.MaxValue (2147483647). If an event is renamed, its ID must be
        /// recomputed from the new lower-case name.
        /// </summary>
        public const uint trx_burningattack_ready = 1573774325U;
        public const uint trx_burningattack_start = 218651564U;
        public const uint trx_burningattack_start_voice = 1435798807U;
        public const uint trx_burningattack_voices = 2940612785U;
        public const uint trx_changethefuture_fire = 4004858267U;
        public const uint trx_changethefuture_fire_voices = 4285663215U;
        public const uint trx_charge_voice = 3526523739U;
        public const uint trx_duoskill_galickgun_fire_voice = 2733049743U;
        public const uint trx_duoskill_galickgun_voice = 1655387110U;
        public const uint trx_first_assj_voice = 3962533397U;
        public const uint trx_first_ssj2_voice = 265971528U;
        public const uint trx_first_ssj_voice = 3321596456U;
        public const uint trx_first_ussj_voice = 1063912649U;
        public const uint trx_heatdomeattack_charge = 1586334370U;
        public const uint trx_heatdomeattack_charge_voice = 2248924853U;
        public const uint trx_heatdomeattack_fire_voices = 3102480160U;
        public const uint trx_lightsword_activate = 3262568985U;
        public const uint trx_lightsword_full = 1931154753U;
        public const uint trx_masenko_charge = 1586919725U;
        public const uint trx_masenko_voice = 3409483481U;
        /// <summary>
        /// These five names differ only in their last character. FNV-1 XORs that last byte after
        /// its final multiply, so their IDs differ only in low bits and come out consecutive, from
        /// 1934924320 to 1934924324.
        /// </summary>
        public const uint trx_primary_swing_0 = 1934924320U;
        public const uint trx_primary_swing_1 = 1934924321U;
        public const uint trx_primary_swing_2 = 1934924322U;
        public const uint trx_primary_swing_3 = 1934924323U;
        public const uint trx_primary_swing_4 = 1934924324U;
        public const uint trx_request_voices = 2137534907U;
        public const uint trx_select_voice = 2728655503U;
        public const uint trx_sheathe_sword = 1600634622U;
        public const uint trx_shiningswordslash_fireblast = 1582443737U;
        public const uint trx_shiningswordslash_voices = 3824874320U;
        public const uint trx_sword_hits = 3163702100U;
        public const uint trx_swordofhope_charge = 1162219649U;
        public const uint trx_swordofhope_charge_voice = 810336394U;
        public const uint trx_transformation_ssrg_cutscene = 1435830872U;
        public const uint trx_transformation_voices = 2335961819U;
        public const uint trx_unsheathe_sword = 581807145U;
    }
}
