/*
 * Builds the placeholder prefabs that scene code loads by path, so the game runs without its art.
 * Register empties the cache and binds one path per prefab to a build delegate through Serve. The
 * first load of a path runs that builder, passes the result to Placeholders.Fill and caches it in
 * built; later loads return the same object. Each builder starts from Blank, adds the components,
 * children and field values the runtime components read, and calls their setup methods only after
 * those fields are wired. Register must run before anything loads these paths.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using Medvedya.SpriteDeformerTools;

/// <summary>
/// The prefabs Resources serves, built blank the first time they are asked for, with the components
/// the code looks up. Pool prefabs are served under "Pool/" for the PoolManager of the scene.
/// </summary>
public static class Prefabs
{
    /// <summary>
    /// Names of the coin pool prefabs. SceneBuilder reuses this array for the Coins pool, and
    /// BuildCoin gives timed behaviour only to the exact name "CoinTimed".
    /// </summary>
    public static readonly string[] coins = { "Coin", "CoinTimed" };
    /// <summary>
    /// Each name must be "Powerup_" followed by the name of a Powerup.PowerupType member, because
    /// BuildPowerup parses that suffix.
    /// </summary>
    public static readonly string[] powerups = { "Powerup_Enlarge", "Powerup_Static", "Powerup_CoinSpawner" };
    /// <summary>
    /// Names of the effect pool prefabs. BuildEffect builds each one, and SceneBuilder lists the
    /// same array in its Effects pool.
    /// </summary>
    public static readonly string[] effects =
    {
        "Particle_CollectCoin", "Particle_CoinDespawn", "Particle_ConfettiPopup", "Particle_Confetti_Delayed",
        "Particle_Land", "Particle_Land_Ocean"
    };

    /// <summary>
    /// Maps each load path to its built prefab and is shared by every Serve delegate. Register
    /// clears it, so registering again rebuilds every prefab.
    /// </summary>
    static readonly Dictionary<string, GameObject> built = new Dictionary<string, GameObject>();

    public static void Register()
    {
        // Clearing first stops prefabs cached before a reset from being served after
        // re-registration.
        built.Clear();
        foreach (GameManager.Character character in SceneValues.Characters())
        {
            string asset = character.asset;
            // Each delegate captures its own copy of the asset name, so every character path
            // builds its own rig.
            Serve("Characters/" + asset, () => BuildCharacter(asset));
        }
        // Each Background enum value gets one platform and one icon; a value named X gives
        // "Platforms/Platform_X" and "Backgrounds/Icon_X".
        foreach (GameManager.Background background in Enum.GetValues(typeof(GameManager.Background)))
        {
            string name = background.ToString();
            Serve("Platforms/Platform_" + name, () => BuildPlatform(name));
            Serve("Backgrounds/Icon_" + name, () => Blank("Icon_" + name, true));
        }
        Serve("Gifts/RegularEgg", () => Blank("RegularEgg", true));
        Serve("Gifts/GoldenEgg", () => Blank("GoldenEgg", true));
        // The hatchable eggs get two animation events, HatchEgg and then SpawnParticles. The plain
        // eggs above get only an Idle animator.
        Serve("Gifts/HatchableEgg_Regular", () => BuildEvents(Blank("HatchableEgg_Regular", true), "HatchEgg", "SpawnParticles"));
        Serve("Gifts/HatchableEgg_Gold", () => BuildEvents(Blank("HatchableEgg_Gold", true), "HatchEgg", "SpawnParticles"));
        Serve("Gifts/FreeGift", () => BuildEvents(Blank("FreeGift", true), "GiftOpened"));
        // The chest and the nest need children, so they have their own builders rather than Blank.
        Serve("Gifts/Chest", BuildChest);
        Serve("Gifts/Nest", BuildNest);
        Serve("Gifts/Coin", () => Blank("Coin", false));
        Serve("Gifts/DailyIcon", () => Blank("DailyIcon", false));
        Serve("UI/AndroidBadge", () => Blank("AndroidBadge", false));
        // The "Pool/" prefix matches the path SceneBuilder.Pool loads these prefabs from.
        foreach (string name in coins)
        {
            string coin = name;
            Serve("Pool/" + coin, () => BuildCoin(coin));
        }
        foreach (string name in powerups)
        {
            string powerup = name;
            Serve("Pool/" + powerup, () => BuildPowerup(powerup));
        }
        foreach (string name in effects)
        {
            string effect = name;
            Serve("Pool/" + effect, () => BuildEffect(effect));
        }
    }

    // Each prefab is built once and served again on every load.
    static void Serve(string path, Func<GameObject> build)
    {
        // The delegate closes over path and build. The build runs lazily on the first load of the
        // path, not when it is registered.
        Resources.Register(path, () =>
        {
            GameObject prefab;
            if (!built.TryGetValue(path, out prefab))
            {
                // Fill runs after the builder, so it sees every component and child the builder
                // added.
                prefab = build();
                Placeholders.Fill(prefab);
                built[path] = prefab;
            }
            return prefab;
        });
    }

    static GameObject Blank(string name, bool animated)
    {
        // A null parent makes the prefab a root object.
        GameObject prefab = Placeholders.Child(null, name);
        if (animated)
        {
            Placeholders.Animator(prefab, "Idle");
        }
        return prefab;
    }

    // Animation events that the menu showing the prefab routes to itself, in this order.
    static GameObject BuildEvents(GameObject prefab, params string[] functions)
    {
        // Adds one CallFunction per name, in argument order. With no names, the AnimationEvent is
        // left with an empty function list.
        AnimationEvent animationEvent = prefab.AddComponent<AnimationEvent>();
        animationEvent.functions = new List<AnimationEvent.CallFunction>();
        for (int i = 0; i < functions.Length; i++)
        {
            AnimationEvent.CallFunction function = new AnimationEvent.CallFunction();
            function.functionName = functions[i];
            animationEvent.functions.Add(function);
        }
        return prefab;
    }

    static GameObject BuildChest()
    {
        // The chest root has no animator. The Idle/Open/Out animator, the OpenChest event and the
        // label all sit on the child named Animator.
        GameObject prefab = Blank("Chest", false);
        GameObject animated = Placeholders.Child(prefab.transform, "Animator");
        Placeholders.Animator(animated, "Idle", "Open", "Out");
        BuildEvents(animated, "OpenChest");
        Placeholders.Add<TextMeshProUGUI>(animated.transform, "Label");
        return prefab;
    }

    static GameObject BuildNest()
    {
        GameObject prefab = Blank("Nest", false);
        Placeholders.Add<SpriteRenderer>(prefab.transform, "Back");
        Placeholders.Add<SpriteRenderer>(prefab.transform, "Front");
        return prefab;
    }

    /// <summary>
    /// A character rig as Character reads it: eyes, a four-bone spine over an eight-point deformed
    /// body, and a simulation point on a spring that Awake detaches.
    /// </summary>
    static GameObject BuildCharacter(string asset)
    {
        // Built without an animator; the animator added below sits on the Eyes child only.
        GameObject prefab = Blank(asset, false);
        Character character = prefab.AddComponent<Character>();

        GameObject body = Placeholders.Child(prefab.transform, "Body", typeof(SpriteDeformerAnimation), typeof(MeshRenderer));
        character.baseSprite = body.GetComponent<SpriteDeformerAnimation>();
        character.baseSpriteRenderer = body.GetComponent<MeshRenderer>();

        // Each bone is created under the previous one, so the four Spine_ transforms form a chain
        // from the root, and Parts hangs from the last bone, Spine_3.
        character.baseSpine = new List<Transform>();
        Transform bone = prefab.transform;
        for (int i = 0; i < 4; i++)
        {
            bone = Placeholders.Child(bone, "Spine_" + i).transform;
            character.baseSpine.Add(bone);
        }
        character.partsRoot = Placeholders.Child(bone, "Parts").transform;
        // SetupCharacterSpine is called only after baseSpine and partsRoot are assigned.
        character.SetupCharacterSpine();

        GameObject simulation = Placeholders.Child(prefab.transform, "Simulation");
        character.simulationRoot = simulation.transform;
        character.simulationAnchor = Placeholders.Child(simulation.transform, "Anchor").transform;
        // The point object carries both the Rigidbody2D and the SpringJoint2D.
        GameObject point = Placeholders.Child(simulation.transform, "Point", typeof(Rigidbody2D), typeof(SpringJoint2D));
        character.simulationPoint = point.GetComponent<Rigidbody2D>();
        // One Rigidbody2D serves as both simulationPoint and simulationRigidbody.
        character.simulationRigidbody = character.simulationPoint;
        character.simulationJoint = point.GetComponent<SpringJoint2D>();
        // SetupSimulation runs only after the root, anchor, point and joint fields are set.
        character.SetupSimulation();

        // The eyes hang from partsRoot, at the end of the spine chain.
        character.eyeAnimator = Placeholders.Animator(Placeholders.Child(character.partsRoot, "Eyes"), "Idle");
        character.eyeAnimation = character.eyeAnimator.transform;
        return prefab;
    }

    /// <summary>
    /// A platform with the children CachePlatform looks up, end sprites and props to place.
    /// </summary>
    static GameObject BuildPlatform(string background)
    {
        GameObject prefab = Blank("Platform_" + background, false);
        Placeholders.Animator(prefab, "Idle", "Scale Down");
        // The collider is one unit wide, matching the anchors placed half a unit either side of
        // Middle below.
        prefab.AddComponent<BoxCollider2D>().size = new Vector2(1f, 0.3f);
        prefab.AddComponent<Rigidbody2D>();
        Platform platform = prefab.AddComponent<Platform>();

        platform.interpolation = Placeholders.Child(prefab.transform, "Interpolation").transform;
        platform.playerAnchor = Placeholders.Child(prefab.transform, "PlayerAnchor").transform;
        platform.playerFollowAnchor = Placeholders.Child(prefab.transform, "PlayerFollowAnchor").transform;
        platform.swayTransform = Placeholders.Child(platform.interpolation, "Sway").transform;
        platform.shadow = Placeholders.Add<PlatformShadow>(platform.interpolation, "Shadow");
        Transform middle = Placeholders.Child(prefab.transform, "Middle").transform;
        Placeholders.Child(middle, "RightAnchor").transform.localPosition = new Vector3(0.5f, 0f, 0f);
        Placeholders.Child(middle, "LeftAnchor").transform.localPosition = new Vector3(-0.5f, 0f, 0f);
        platform.physicsMiddle = Placeholders.Child(prefab.transform, "PhysicsMiddle").transform;
        Placeholders.Add<SpriteRenderer>(prefab.transform, "Right");
        Placeholders.Add<SpriteRenderer>(prefab.transform, "Left");
        // sizeMultiplier is set before CachePlatform runs at the end.
        platform.sizeMultiplier = 2.5f;

        // Each platform gets a single end sprite named after its background, e.g. "PlatformEnd_X".
        Sprite end = new Sprite();
        end.name = "PlatformEnd_" + background;
        platform.endSprites = new List<Sprite> { end };
        platform.props = new List<Platform.Prop>();
        // The prop count is the integer part of propRandomAmount.y as the Platform component holds
        // it. A y of 3.7 gives 3 props; a y below 1 gives none.
        for (int i = 0; i < (int)platform.propRandomAmount.y; i++)
        {
            Platform.Prop prop = new Platform.Prop();
            // Props are children of Middle, each with a blank sprite 0.2 units square.
            prop.sprite = Placeholders.Add<SpriteRenderer>(middle, "Prop_" + i);
            prop.sprite.sprite = new Sprite();
            prop.sprite.sprite.bounds = new Bounds(Vector3.zero, new Vector3(0.2f, 0.2f, 0f));
            prop.canBeFlipped = true;
            // Even-numbered props sway (0, 2, 4…); odd-numbered ones do not.
            prop.sway = i % 2 == 0;
            prop.swayRate = 0.5f;
            prop.rotateRandom = new Vector2(-10f, 10f);
            prop.positionRandomX = new Vector2(-1f, 1f);
            prop.positionRandomY = new Vector2(0f, 0.1f);
            platform.props.Add(prop);
        }
        // CachePlatform runs last, once every child, sprite and prop it may look up exists.
        platform.CachePlatform();
        return prefab;
    }

    static GameObject BuildCoin(string name)
    {
        GameObject prefab = Blank(name, false);
        // A trigger collider with a 0.3 radius, so the coin is collected by overlap rather than by
        // collision.
        CircleCollider2D collider = prefab.AddComponent<CircleCollider2D>();
        collider.isTrigger = true;
        collider.radius = 0.3f;
        prefab.AddComponent<PoolObject>();
        if (name == "CoinTimed")
        {
            CoinTimed coin = prefab.AddComponent<CoinTimed>();
            // The same call that adds the Idle and Move Out states returns the animator CoinTimed
            // keeps.
            coin.coinAnimator = Placeholders.Animator(prefab, "Idle", "Move Out");
            // The Move Out clip ends by returning the coin to the pool.
            AnimatorTransitions transitions = prefab.AddComponent<AnimatorTransitions>();
            transitions.parameter = "Move Out";
            transitions.onState = "Move Out";
            transitions.offState = "Idle";
            transitions.eventState = "Move Out";
            transitions.eventFunction = "ScaledDown";
        }
        else
        {
            // Every other coin name gets the plain Coin component.
            prefab.AddComponent<Coin>();
        }
        return prefab;
    }

    static GameObject BuildPowerup(string name)
    {
        GameObject prefab = Blank(name, true);
        // The PoolObject keeps a reference to the Powerup on the same object.
        PoolObject poolObject = prefab.AddComponent<PoolObject>();
        poolObject.powerup = prefab.AddComponent<Powerup>();
        // Strips the "Powerup_" prefix, so "Powerup_CoinSpawner" parses as CoinSpawner. Enum.Parse
        // throws for a suffix that names no member.
        poolObject.powerup.type = (Powerup.PowerupType)Enum.Parse(typeof(Powerup.PowerupType), name.Substring("Powerup_".Length));
        return prefab;
    }

    static GameObject BuildEffect(string name)
    {
        GameObject prefab = Blank(name, false);
        // Effects get a ParticleSystem, the PoolObject their pool needs and ResetParticle, but no
        // animator.
        prefab.AddComponent<ParticleSystem>();
        prefab.AddComponent<PoolObject>();
        prefab.AddComponent<ResetParticle>();
        return prefab;
    }
}
