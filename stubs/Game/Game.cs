// Stand-in for Risk of Rain 2 itself: it builds the game's content, runs the BepInEx loader over the plug-ins beside
// it, spawns the registered survivor as the player and plays a script of commands, one a line ('#' starts a comment),
// from a file or from standard input. What a player would see or hear is printed a line each.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using BepInEx;
using BepInEx.Bootstrap;
using NS_KingModUtilities;
using RoR2;
using UnityEngine;
using UnityEngine.Networking;
using Object = UnityEngine.Object;

public static class Game
{
    private static readonly string[] s_slotNames = { "primary", "secondary", "utility", "special" };
    private static readonly List<GameObject> s_enemies = new List<GameObject>();
    private static readonly List<GameObject> s_allies = new List<GameObject>();
    private static readonly int[] s_loadout = new int[4];
    private static bool s_started;
    private static int s_skin;
    private static GameObject s_player, s_serverCopy, s_otherCopy;

    public static void Main(string[] args) => Run(args.Length > 0 ? File.ReadAllText(args[0]) : Console.In.ReadToEnd());

    public static void Run(string script)
    {
        if (!s_started)
        {
            s_started = true;
            GameContent.Build();
            Chainloader.Start(AppContext.BaseDirectory);
        }
        foreach (BepInPlugin plugin in Chainloader.Plugins)
        {
            Console.WriteLine($"plugin {plugin.Name} {plugin.Version} ({plugin.GUID})");
        }
        Engine.LoadScene();
        UnityEngine.Random.InitState(0);
        MainPlugin.DEBUG_MODE = false;
        FriendlyFireManager.friendlyFireMode = FriendlyFireManager.FriendlyFireMode.Off;
        SceneCatalog.mostRecentSceneDef = new SceneDef { baseSceneName = "golemplains" };
        s_enemies.Clear();
        s_allies.Clear();
        Array.Clear(s_loadout, 0, s_loadout.Length);
        s_skin = 0;
        SpawnPlayer();
        foreach (string line in script.Split('\n').Select(l => l.Split('#')[0].Trim()).Where(l => l.Length > 0))
        {
            Execute(line);
        }
    }

    private static void Execute(string line)
    {
        string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        string rest = line.Substring(words[0].Length).Trim();
        switch (words[0])
        {
            case "select":
                Select(words.Length > 1 ? int.Parse(words[1]) : 0);
                break;
            case "skin":
                s_skin = int.Parse(words[1]);
                Object.DestroyImmediate(s_player);
                SpawnPlayer();
                break;
            case "loadout":
                s_loadout[Array.IndexOf(s_slotNames, words[1])] = int.Parse(words[2]);
                ApplyLoadout();
                break;
            case "spawn":
                Spawn(words[1] == "enemy", new Vector3(float.Parse(words[2]), float.Parse(words[3]), float.Parse(words[4])), words.Length > 5 ? float.Parse(words[5]) : 0f);
                break;
            case "hold":
            case "release":
                SetKey(words[1], words[0] == "hold");
                break;
            case "press":
                SetKey(words[1], true);
                Engine.RunFrame();
                SetKey(words[1], false);
                break;
            case "aim":
                s_player.GetComponent<InputBankTest>().aimDirection = new Vector3(float.Parse(words[1]), float.Parse(words[2]), float.Parse(words[3])).normalized;
                break;
            case "wait":
                for (int i = Mathf.RoundToInt(float.Parse(words[1]) * 60f); i > 0; i--)
                {
                    Engine.RunFrame();
                }
                break;
            case "transform":
                s_player.GetComponent<TransformationHandler>().TransformInto(TransformationBank.FindLoadedTransformation(rest));
                break;
            case "ki":
                var kiHandler = s_player.GetComponent<KiHandler>();
                kiHandler.SetMaxKi(float.Parse(words[1]));
                kiHandler.SetCurrentKi(float.Parse(words[1]));
                break;
            case "stage":
                SceneCatalog.mostRecentSceneDef = new SceneDef { baseSceneName = words[1] };
                break;
            case "debug":
                MainPlugin.DEBUG_MODE = words[1] == "on";
                break;
            case "duo":
                GameObject ally = s_allies.Where(b => b).OrderBy(b => Vector3.Distance(b.transform.position, s_player.transform.position)).First();
                s_player.GetComponent<DuoSkillHandler>().RequestDuoSkill(ally.GetComponent<DuoSkillHandler>());
                break;
            case "net":
                Net();
                break;
            case "get":
                Get(words);
                break;
            case "active":
                Transform found = MainPlugin.FindTransformRecursive(s_player.transform, words[1])
                    ?? Engine.Objects.First(o => o.transform.parent == null && (o.name == words[1] || o.name == words[1] + "(Clone)")).transform;
                Console.WriteLine($"{words[1]} active = {found.gameObject.activeSelf}");
                break;
            case "print":
                Print();
                break;
            default:
                throw new InvalidOperationException("unknown command: " + line);
        }
    }

    private static GameObject SpawnBody(GameObject prefab, Vector3 position, string name)
    {
        GameObject body = Object.Instantiate(prefab, position, Quaternion.identity);
        body.name = name;
        NetworkServer.Spawn(body);
        return body;
    }

    private static void SpawnPlayer()
    {
        SurvivorDef survivor = SurvivorCatalog.survivorDefs[0];
        s_player = SpawnBody(survivor.bodyPrefab, Vector3.zero, survivor.cachedName);
        s_player.GetComponent<CharacterBody>().isPlayerControlled = true;
        s_player.GetComponent<CharacterModelSwapBase>().m_currentSkinID = s_skin;
        ApplyLoadout();
        Console.WriteLine($"survivor {survivor.cachedName} spawned as the player ({survivor.bodyPrefab.name}, skin {s_skin})");
        Engine.RunFrame();
    }

    private static void ApplyLoadout()
    {
        var skillLocator = s_player.GetComponent<SkillLocator>();
        GenericSkill[] slots = { skillLocator.primary, skillLocator.secondary, skillLocator.utility, skillLocator.special };
        for (int i = 0; i < slots.Length; i++)
        {
            slots[i].skillDef = slots[i].skillFamily.variants[s_loadout[i]].skillDef;
        }
    }

    // The character select screen: the display model, then each slot's skills and the unique skills.
    private static void Select(int skin)
    {
        SurvivorDef survivor = SurvivorCatalog.survivorDefs[0];
        GameObject display = Object.Instantiate(survivor.displayPrefab);
        display.name = survivor.cachedName + " display";
        display.GetComponent<CharacterModelSwapBase>().m_currentSkinID = skin;
        Engine.RunFrame();
        Console.WriteLine($"select {survivor.cachedName}: display facing {display.transform.forward}");
        foreach (GenericSkill slot in survivor.bodyPrefab.GetComponents<GenericSkill>())
        {
            for (int i = 0; i < slot.skillFamily.variants.Length; i++)
            {
                SkillDef skillDef = slot.skillFamily.variants[i].skillDef;
                Console.WriteLine($"{slot.skillName} {i}: {skillDef.skillNameToken}");
                foreach (string descriptionLine in skillDef.skillDescriptionToken.Split('\n'))
                {
                    Console.WriteLine("    " + descriptionLine);
                }
            }
        }
        Object.DestroyImmediate(display);
    }

    private static void Spawn(bool enemy, Vector3 position, float health)
    {
        GameObject prefab = enemy ? Resources.Load<GameObject>("prefabs/characterbodies/LemurianBody") : SurvivorCatalog.survivorDefs[0].bodyPrefab;
        List<GameObject> bodies = enemy ? s_enemies : s_allies;
        GameObject body = SpawnBody(prefab, position, (enemy ? "Lemurian" : "Ally") + (bodies.Count + 1));
        if (health > 0f)
        {
            var healthComponent = body.GetComponent<HealthComponent>();
            healthComponent.fullHealth = healthComponent.health = health;
        }
        bodies.Add(body);
        Console.WriteLine($"{body.name} spawned at {position}");
        Engine.RunFrame();
    }

    private static void SetKey(string key, bool held)
    {
        var inputBank = s_player.GetComponent<InputBankTest>();
        switch (key)
        {
            case "skill1": inputBank.skill1.down = held; break;
            case "skill2": inputBank.skill2.down = held; break;
            case "skill3": inputBank.skill3.down = held; break;
            case "skill4": inputBank.skill4.down = held; break;
            default: Input.SetKeyHeld((KeyCode)Enum.Parse(typeof(KeyCode), key), held); break;
        }
    }

    // The player becomes a client of a server in this process: the server's copy and another client's copy of the
    // player's body share its netId, each simulated in a world of its own.
    private static void Net()
    {
        var identity = s_player.GetComponent<NetworkIdentity>();
        identity.isServer = false;
        s_serverCopy = SpawnCopy(1, s_player.name + " (server)", identity.netId, true);
        s_otherCopy = SpawnCopy(2, s_player.name + " (other client)", identity.netId, false);
        Console.WriteLine($"net: {s_player.name} is a client; {s_serverCopy.name} and {s_otherCopy.name} share netId {identity.netId}");
        Engine.RunFrame();
    }

    private static GameObject SpawnCopy(int world, string name, NetworkInstanceId netId, bool isServer)
    {
        Engine.CurrentWorld = world;
        GameObject copy = Object.Instantiate(SurvivorCatalog.survivorDefs[0].bodyPrefab, s_player.transform.position, Quaternion.identity);
        Engine.CurrentWorld = 0;
        copy.name = name;
        var identity = copy.GetComponent<NetworkIdentity>();
        identity.netId = netId;
        identity.isServer = isServer;
        identity.hasAuthority = false;
        return copy;
    }

    private static void Get(string[] words)
    {
        GameObject target = words[1] == "server" ? s_serverCopy : words[1] == "other" ? s_otherCopy : s_player;
        string typeName = words[words.Length - 2], memberName = words[words.Length - 1];
        Component component = target.GetComponentsInChildren<Component>().First(c => TypeChain(c.GetType()).Any(t => t.Name == typeName));
        MemberInfo member = component.GetType().GetMember(memberName, BindingFlags.Public | BindingFlags.Instance).First();
        object value = member is FieldInfo field ? field.GetValue(component)
            : member is PropertyInfo property ? property.GetValue(component)
            : ((MethodInfo)member).Invoke(component, null);
        Console.WriteLine($"{target.name}: {typeName}.{memberName} = {value}");
    }

    private static IEnumerable<Type> TypeChain(Type type)
    {
        for (; type != null; type = type.BaseType)
        {
            yield return type;
        }
    }

    private static void Print()
    {
        var body = s_player.GetComponent<CharacterBody>();
        var kiHandler = s_player.GetComponent<KiHandler>();
        MainTransformationState form = s_player.GetComponent<TransformationHandler>().GetCurrentTransformation();
        Console.WriteLine($"{s_player.name}: state {s_player.GetComponent<EntityStateMachine>().state.GetType().Name}, "
            + $"ki {kiHandler.GetCurrentKi():0.#}/{kiHandler.GetMaxKi():0.#}, damage {body.damage:0.##}, crit {body.crit:0.##}, armor {body.armor:0.##}, "
            + $"regen {body.regen:0.##}, move speed {body.moveSpeed:0.##}, position {s_player.transform.position}, "
            + $"buffs [{string.Join(", ", body.activeBuffNames)}], form {(form == null ? "none" : form.ToString())}");
        foreach (GameObject enemy in s_enemies)
        {
            Console.WriteLine(enemy ? $"{enemy.name}: health {enemy.GetComponent<HealthComponent>().health:0.#}/{enemy.GetComponent<HealthComponent>().fullHealth:0.#}" : $"{enemy.name}: dead");
        }
    }
}
