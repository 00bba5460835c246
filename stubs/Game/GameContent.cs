// Stand-in for Risk of Rain 2's own content, as Resources.Load finds it: the survivor body that character mods clone,
// a monster body, and the projectile that projectile mods clone. Blank placeholders, no art.
using KinematicCharacterController;
using RoR2;
using RoR2.Projectile;
using UnityEngine;
using UnityEngine.Networking;

public static class GameContent
{
    public static void Build()
    {
        // The game's CommandoBody also has a model and full skill families. Here the body has only
        // these components, and each GenericSkill slot gets only a name.
        GameObject commando = CreateBody("CommandoBody", TeamIndex.Player, 110f);
        var skillLocator = commando.AddComponent<SkillLocator>();
        skillLocator.primary = CreateSkillSlot(commando, "primary");
        skillLocator.secondary = CreateSkillSlot(commando, "secondary");
        skillLocator.utility = CreateSkillSlot(commando, "utility");
        skillLocator.special = CreateSkillSlot(commando, "special");
        Resources.Add("prefabs/characterbodies/CommandoBody", commando);

        Resources.Add("prefabs/characterbodies/LemurianBody", CreateBody("LemurianBody", TeamIndex.Monster, 1000f));

        GameObject bomb = Engine.NewPrefab("MageLightningBombProjectile");
        bomb.AddComponent<ProjectileController>();
        bomb.AddComponent<ProjectileSimple>();
        bomb.AddComponent<ProjectileDamage>();
        bomb.AddComponent<ProjectileImpactExplosion>();
        Resources.Add("prefabs/projectiles/MageLightningBombProjectile", bomb);
    }

    private static GameObject CreateBody(string name, TeamIndex team, float health)
    {
        GameObject body = Engine.NewPrefab(name);
        body.AddComponent<NetworkIdentity>();
        body.AddComponent<TeamComponent>().teamIndex = team;
        body.AddComponent<CharacterBody>();
        var healthComponent = body.AddComponent<HealthComponent>();
        healthComponent.fullHealth = healthComponent.health = health;
        body.AddComponent<InputBankTest>();
        body.AddComponent<KinematicCharacterMotor>();
        body.AddComponent<CharacterMotor>();
        body.AddComponent<CharacterDirection>();
        body.AddComponent<CameraTargetParams>();
        body.AddComponent<EntityStateMachine>();
        var hurtBoxGroup = body.AddComponent<HurtBoxGroup>();

        var hurtBoxObject = new GameObject("HurtBox");
        hurtBoxObject.transform.SetParent(body.transform, false);
        hurtBoxObject.transform.localPosition = Vector3.up;
        hurtBoxObject.AddComponent<SphereCollider>();
        var hurtBox = hurtBoxObject.AddComponent<HurtBox>();
        hurtBox.healthComponent = healthComponent;
        hurtBox.hurtBoxGroup = hurtBoxGroup;
        return body;
    }

    private static GenericSkill CreateSkillSlot(GameObject body, string slotName)
    {
        var slot = body.AddComponent<GenericSkill>();
        slot.skillName = slotName;
        return slot;
    }
}
