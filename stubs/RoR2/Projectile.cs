// Stand-in for Risk of Rain 2's projectiles: a fired projectile flies, explodes on the first enemy in its collision
// radius, damages every enemy in its blast radius, then is destroyed.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace RoR2.Projectile
{
    public class ProjectileController : MonoBehaviour
    {
        public GameObject owner, ghostPrefab;
        public float radius = 0.5f;
    }

    public class ProjectileDamage : MonoBehaviour
    {
        public float damage, force;
        public bool crit;
        public DamageType damageType;
        public DamageColorIndex damageColorIndex;
    }

    public class ProjectileSimple : MonoBehaviour
    {
        public float desiredForwardSpeed = 40f, lifetime = 5f;
        private float m_age;

        private void FixedUpdate()
        {
            transform.position += transform.forward * desiredForwardSpeed * Time.fixedDeltaTime;
            m_age += Time.fixedDeltaTime;
            if (m_age >= lifetime)
            {
                Destroy(gameObject);
            }
        }
    }

    public class ProjectileImpactExplosion : MonoBehaviour
    {
        public float blastRadius = 5f;
        public GameObject impactEffect;

        /// <summary>
        /// force, damageColorIndex and impactEffect go unused in this stub, so there is no
        /// knockback and no impact effect spawns, unlike the game.
        /// </summary>
        private void FixedUpdate()
        {
            if (!FindEnemies(GetComponent<ProjectileController>().radius).Any())
            {
                return;
            }
            Debug.Log("explodes", this);
            var projectileDamage = GetComponent<ProjectileDamage>();
            foreach (HurtBox hurtBox in FindEnemies(blastRadius))
            {
                hurtBox.healthComponent.TakeDamage(new DamageInfo
                {
                    damage = projectileDamage.damage,
                    crit = projectileDamage.crit,
                    damageType = projectileDamage.damageType,
                    attacker = GetComponent<ProjectileController>().owner,
                    position = transform.position
                });
            }
            Destroy(gameObject);
        }

        private IEnumerable<HurtBox> FindEnemies(float radius)
        {
            TeamIndex ownerTeam = GetComponent<ProjectileController>().owner.GetComponent<TeamComponent>().teamIndex;
            return Physics.OverlapSphere(transform.position, radius).Select(c => c.GetComponent<HurtBox>()).Where(h => h != null && h.teamIndex != ownerTeam);
        }
    }

    public static class ProjectileCatalog
    {
        private static readonly List<GameObject> s_projectilePrefabs = new List<GameObject>();

        public static int FindProjectileIndex(string projectileName) => s_projectilePrefabs.FindIndex(p => p.name == projectileName);

        public static GameObject GetProjectilePrefab(int projectileIndex) => projectileIndex < 0 ? null : s_projectilePrefabs[projectileIndex];

        // Where the game's content packs hand their projectiles over.
        public static void AddProjectilePrefab(GameObject projectilePrefab) => s_projectilePrefabs.Add(projectilePrefab);
    }

    public class ProjectileManager
    {
        public static readonly ProjectileManager instance = new ProjectileManager();

        /// <summary>
        /// target is ignored in this stub. The copy is made with Instantiate only and is not
        /// spawned for clients as in the game's manager.
        /// </summary>
        public void FireProjectile(GameObject prefab, Vector3 position, Quaternion rotation, GameObject owner, float damage, float force, bool crit,
            DamageColorIndex damageColorIndex = DamageColorIndex.Default, GameObject target = null, float speedOverride = -1f)
        {
            GameObject projectile = Object.Instantiate(prefab, position, rotation);
            projectile.GetComponent<ProjectileController>().owner = owner;
            var projectileDamage = projectile.GetComponent<ProjectileDamage>();
            projectileDamage.damage = damage;
            projectileDamage.force = force;
            projectileDamage.crit = crit;
            projectileDamage.damageColorIndex = damageColorIndex;
            if (speedOverride >= 0f)
            {
                projectile.GetComponent<ProjectileSimple>().desiredForwardSpeed = speedOverride;
            }
            Debug.Log($"projectile {prefab.name} fired, {damage:0.#} damage{(crit ? " (crit)" : "")}", owner);
        }
    }
}
