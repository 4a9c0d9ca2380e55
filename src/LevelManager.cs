/*
 * Builds an endless column of platforms from a reusable pool and moves them on a timer.
 * PlacePlatform takes an inactive platform from the pool, puts it two units above the previous
 * one, and makes it a moving, coin, powerup or static platform. ResetPlatform returns a platform
 * to the pool and, when it hit the despawn trigger, places a new one at the top. Difficulty
 * depends on currentIndex, the count of platforms placed so far: it shortens the move interval in
 * Tick and shrinks new platforms in PlacePlatform. ResetLevel and GenerateLevel together rebuild
 * the column for a new run.
 */
using System.Collections.Generic;
using UnityEngine;

public class LevelManager : Manager {

    public static LevelManager Instance { get; private set; }

    public CameraAim cameraAim;
    public int preloadAmount = 15;
    public float distanceBetweenPlatforms = 2;
    public float minPlatformSize = 0.3f;
    public float maxPlatformSize = 1.25f;
    public float minSpeed = 0.8f;
    /// <summary>
    /// Tick lerps from minSpeed toward maxSpeed as difficulty rises, and the result is the time
    /// between platform moves.
    /// </summary>
    public float maxSpeed = 0.5f;
    public Player player;
    public AnimationCurve difficultyCurve;
    /// <summary>
    /// Platform count at which speed difficulty reaches the end of difficultyCurve.
    /// </summary>
    public int speedDiffcultyPeak = 60;
    /// <summary>
    /// Platform count at which platform size reaches minPlatformSize.
    /// </summary>
    public int lengthDiffcultyPeak = 120;
    [Range (0,1)]
    public float coinSpawnChance;
    public AnimationCurve minRandomMultiplier;
    public AnimationCurve maxRandomMultiplier;
    public List<PowerupRange> powerupRanges;
    public GameObject levelBottom;

    /// <summary>
    /// When this drops to zero or below, all active platforms get new targets and the timer reloads
    /// from moveDuration.
    /// </summary>
    float moveTimer;
    float moveDuration;
    float difficulty = 0;
    /// <summary>
    /// Number of platforms placed since the last reset. The next platform is level currentIndex + 1
    /// at height (currentIndex + 1) * 2.
    /// </summary>
    int currentIndex;

    Platform highestTouchedPlatform;

    /// <summary>
    /// Every platform ever created, active or not; the pool only grows.
    /// </summary>
    List<Platform> platforms;
    Platform lastPlacedPlatform;
    /// <summary>
    /// Platforms currently in the column, in placement order, because new ones are appended and
    /// removals keep the order.
    /// </summary>
    List<Platform> activePlatforms;

    bool levelSetup;
    /// <summary>
    /// While this is above zero, moving platforms get no coin. It counts down once for each moving
    /// platform that skips a coin.
    /// </summary>
    int coinSpawnSkip;

    /// <summary>
    /// Level number that gets a plain static platform, set by CannonToScore and cleared by
    /// ResetLevel.
    /// </summary>
    int skipToIndex;
    [System.Serializable]
    public class PowerupRange
    {
        public List<string> powerups;
        public int minimumScore;
        public int maximumScore;
    }


    public override void Initialize()
    {
        Instance = this;
        platforms = new List<Platform>(preloadAmount);
        activePlatforms = new List<Platform>(preloadAmount);
    }

    /// <summary>
    /// Destroys any existing pool and refills it with preloadAmount inactive copies of the current
    /// background's prefab.
    /// </summary>
    public void SetupPlatformPool()
    {
        // The player is unparented first so that, if it sits under a platform, it is not destroyed
        // along with it.
        player.transform.parent = null;
        if (platforms.Count != 0)
        {
            for (int i = 0; i < platforms.Count; i++)
            {
                Destroy(platforms[i].gameObject);
            }
            platforms.Clear();
            activePlatforms.Clear();
        }

        UnityEngine.Object platformPrefab = Resources.Load("Platforms/Platform_" + GameManager.Instance.GetCurrentBackground().ToString(), typeof(Platform));
        for (int i = 0; i < preloadAmount; i++)
        {
            CreatePlatform(platformPrefab);
        }

    }

    public override void Startup()
    {
        player.Setup();
    }

    public override void Tick()
    {

        // The level bottom is hidden once the player climbs above y 3, and only ResetLevel shows
        // it again.
        if (player.transform.position.y > 3 && levelBottom.activeSelf)
        {
            levelBottom.SetActive(false);
        }

        moveTimer -= Time.deltaTime;
        if (moveTimer <= 0)
        {
            for (int i = 0; i < activePlatforms.Count; i++)
            {
                activePlatforms[i].SetTarget();
            }

            // For example, with a peak of 60 and 30 platforms placed, evaluation is 0.5. The curve
            // value at 0.5 then sets the next move interval.
            float evaluation = Mathf.InverseLerp(0f, speedDiffcultyPeak, currentIndex);

            difficulty = difficultyCurve.Evaluate(evaluation);

            moveDuration = Mathf.Lerp(minSpeed, maxSpeed, difficulty);

            moveTimer = moveDuration;
        }

        for (int i = 0; i < activePlatforms.Count; i++)
        {
            // Platforms are ticked after any target change in the same frame, and the player is
            // ticked after the platforms.
            activePlatforms[i].Tick(3f);
        }
        player.Tick();
    }

    public override void FixedTick()
    {
        player.FixedTick();

        for (int i = 0; i < activePlatforms.Count; i++)
        {
            activePlatforms[i].FixedTick(3f);
        }
    }

    public override void LateTick()
    {
        base.LateTick();

        // The first LateTick builds the level, by which point every manager has run Startup.
        if(!levelSetup)
        {
            GenerateLevel();
            levelSetup = true;
        }
    }

    public void GenerateLevel()
    {
        HUD.Instance.SetupWorldScores();

        // Places 15 platforms no matter what preloadAmount is. Any platforms beyond the pool are
        // created by GetInactivePlatform.
        for (int i = 0; i < 15; i++)
        {
            PlacePlatform();
        }

        moveDuration = 1;
        // A timer of zero makes the next Tick give every new platform a target immediately.
        moveTimer = 0;
    }

    /// <summary>
    /// Returns the given platform, when requested, followed by the platforms placed after it.
    /// Unfilled slots stay null, and every slot is null when the platform is not active. For
    /// example, with active A, B, C and platform B, amount 3 and the flag set, the result is B, C,
    /// null.
    /// </summary>
    public Platform[] GetClosestPlatforms(Platform platform, int amount, bool includeCurrentPlatform)
    {
        Platform[] returnPlatforms = new Platform[amount];

        int foundCount = 0;

        for (int i = 0; i < activePlatforms.Count; i++)
        {
            if (activePlatforms[i] == platform)
            {
                if (includeCurrentPlatform)
                {
                    returnPlatforms[foundCount] = activePlatforms[i];
                    foundCount++;
                }

                int nextIndex = i + 1;
                while (foundCount < amount)
                {
                    if (nextIndex < activePlatforms.Count)
                    {
                        returnPlatforms[foundCount] = activePlatforms[nextIndex];
                        foundCount++;
                    }
                    else
                    {
                        return returnPlatforms;
                    }
                    nextIndex++;
                }
                return returnPlatforms;

            }

        }
        return returnPlatforms;

    }

    /// <summary>
    /// Compares transforms, so it finds only active platforms; anything else gives null.
    /// </summary>
    public Platform GetPlatform(Transform platformTransform)
    {
        for (int i = 0; i < activePlatforms.Count; i++)
        {
            if (activePlatforms[i].transform == platformTransform)
            {
                return activePlatforms[i];
            }
        }

        return null;
    }

    public void ResurrectPlayer()
    {
        player.Resurrect();
        GameplayManager.Instance.SetState(GameplayState.ressurect);
    }

    public void CannonToScore(int score)
    {
        MonetizationManager.Instance.UsedCannon();
        // The platform at this level is later placed static and empty, giving a clear landing
        // spot.
        skipToIndex = score;
        player.SkipToScore(score);
    }

    public float GetDifficulty()
    {
        return difficulty;
    }

    public void ScaleDownAll()
    {
        for (int i = 0; i < activePlatforms.Count; i++)
        {
            activePlatforms[i].ScaleDown();
        }
        HUD.Instance.ResetWorldScores();
        HUD.Instance.ResetTimers();
    }

    public void ResetLevel()
    {

        // Pooled coins, powerups and landing effects are reset before the platforms drop their
        // references to them.
        PoolManager.Instance.ResetPool(PoolManager.ItemType.Coin);
        PoolManager.Instance.ResetPool(PoolManager.ItemType.Powerups);
        PoolManager.Instance.ResetPool(PoolManager.ItemType.Effect, "Particle_Land");
        PoolManager.Instance.ResetPool(PoolManager.ItemType.Effect, "Particle_Land_Ocean");

        for (int i = 0; i < platforms.Count; i++)
        {
            platforms[i].coin = null;
            platforms[i].powerup = null;
            platforms[i].gameObject.SetActive(false);
        }
        // Platforms are deactivated but kept, so the next GenerateLevel reuses them through
        // GetInactivePlatform.
        activePlatforms.Clear();

        skipToIndex = 0;
        coinSpawnSkip = 0;
        moveTimer = 1;
        moveDuration = 1;
        currentIndex = 0;
        difficulty = 0;
        levelBottom.SetActive(true);
        player.Restart();
    }

    /// <summary>
    /// The coin is always reset. The powerup is reset only when hitDespawnTrigger is false. A
    /// despawned platform is replaced at the top, so the column keeps the same size.
    /// </summary>
    public void ResetPlatform(Platform platform, bool hitDespawnTrigger)
    {
        if (platform.coin)
        {
            platform.coin.Reset();
        }

        if (platform.powerup)
        {
            if (!hitDespawnTrigger)
            {
                platform.powerup.Reset();
            }
        }
        platform.coin = null;
        platform.powerup = null;
        platform.gameObject.SetActive(false);


        // Removes only the first match, which is enough because a platform is added to the active
        // list once per placement.
        for (int i = 0; i < activePlatforms.Count; i++)
        {
            if (activePlatforms[i] == platform)
            {
                activePlatforms.RemoveAt(i);
                break;
            }
        }

        if (hitDespawnTrigger)
        {
            PlacePlatform();
        }

    }

    /// <summary>
    /// Reuses the first inactive platform, and otherwise grows the pool by one platform of the
    /// current background.
    /// </summary>
    Platform GetInactivePlatform()
    {
        for (int i = 0; i < platforms.Count; i++)
        {
            if (!platforms[i].gameObject.activeSelf)
            {
                return platforms[i];
            }
        }

        Debug.Log("Passed preload amount");
        UnityEngine.Object platformPrefab = Resources.Load("Platforms/Platform_" + GameManager.Instance.GetCurrentBackground().ToString(), typeof(Platform));
        return CreatePlatform(platformPrefab);

    }


    void PlacePlatform()
    {
        //Select direction
        int xDir = 0;

        if (lastPlacedPlatform)
        {
            int[] possibleDir = new int[2];
            // The previous platform's target x is rounded and used to keep the column within one
            // step of the centre.
            int platformX = Mathf.RoundToInt(lastPlacedPlatform.GetTarget().x);

            // A left platform leads to the centre or further right, a right platform to the centre
            // or further left, and a centre platform always moves one step to the side. The first
            // platform after a start with no previous platform is centred.
            if (platformX < 0)
            {
                possibleDir[0] = 1;
                possibleDir[1] = 0;
            }
            else if (platformX > 0)
            {
                possibleDir[0] = -1;
                possibleDir[1] = 0;
            }
            else
            {
                possibleDir[0] = -1;
                possibleDir[1] = 1;
            }

            int randDir = UnityEngine.Random.Range(0, 2);

            xDir = possibleDir[randDir];
        }

        // Select position
        Vector3 targetPosition = new Vector3((xDir) * distanceBetweenPlatforms, (currentIndex + 1) * 2, 0);

        // Create platform

        Platform platform = GetInactivePlatform();
        platform.coin = null;

        // Returns whether a HUD score marker occupies this level, in which case no coin is spawned
        // here.
        bool skipCoin = HUD.Instance.ActivateScoreIfAvailable(currentIndex + 1, platform.interpolation);

        platform.transform.position = targetPosition;
        platform.gameObject.SetActive(true);

        // The cannon's target level is checked first, so it stays static and empty even when it is
        // a multiple of 10.
        if ((currentIndex + 1) == skipToIndex)
        {
            // This is the target skip
            if (platform.powerup)
            {
                platform.powerup.Reset();
                platform.powerup = null;
            }

            platform.SetToStatic(0, 0);
            platform.coin = null;
        }
        else if (((currentIndex + 1) % 10) == 0)
        {
            //SPECIAL POWERUP PLATFORM
            SpawnPowerup(platform, new Vector3(0, (currentIndex + 1) * 2, 0), currentIndex);
            platform.coin = null;

        }
        else
        {
            platform.SetToMoving();
            if (UnityEngine.Random.Range(0f, 1f) <= coinSpawnChance && !skipCoin && (coinSpawnSkip <= 0))
            {
                PoolObject newCoin = PoolManager.Instance.ActivateFromPool(PoolManager.ItemType.Coin, "Coin", platform.interpolation, Vector3.zero);
                platform.coin = newCoin;
            }
            else
            {
                // Also runs when only the random roll fails, so the counter can go below zero,
                // which still allows coins.
                coinSpawnSkip--;
                platform.coin = null;
            }
        }
        // Modify scale
        float evaluation = Mathf.InverseLerp(0f, lengthDiffcultyPeak, currentIndex);

        float minMultiplier = minRandomMultiplier.Evaluate(evaluation);
        float maxMultiplier = maxRandomMultiplier.Evaluate(evaluation);

        platform.Setup(Mathf.Lerp(maxPlatformSize, minPlatformSize, evaluation), currentIndex, minPlatformSize, maxPlatformSize, minMultiplier, maxMultiplier);

        activePlatforms.Add(platform);
        lastPlacedPlatform = platform;
        // Incremented last, so every step above uses the index from before this platform was
        // added.
        currentIndex++;
    }

    /// <summary>
    /// Uses the first range whose bounds, both exclusive, contain platformIndex, and otherwise the
    /// last range. platformIndex is one less than the level number, so level 10 is checked as 9.
    /// Each chosen range needs at least one powerup name for the random pick to work.
    /// </summary>
    void SpawnPowerup(Platform platform, Vector3 position, int platformIndex)
    {
        for (int i = 0; i < powerupRanges.Count; i++)
        {
            if ((platformIndex < powerupRanges[i].maximumScore && platformIndex > powerupRanges[i].minimumScore) || i == (powerupRanges.Count - 1))
            {
                int powerupsInRange = powerupRanges[i].powerups.Count;
                int index = UnityEngine.Random.Range(0, powerupsInRange);
                PoolObject powerup = PoolManager.Instance.ActivateFromPool(PoolManager.ItemType.Powerups, powerupRanges[i].powerups[index], null, new Vector3(5000, 0, 0));
                // The powerup is parked at x 5000, away from the play area, and tied to the
                // platform through connectedPlatform.
                powerup.transform.position = new Vector3(5000, 0, 0);
                powerup.powerup.connectedPlatform = platform;
                if (powerupRanges[i].powerups[index] == "Powerup_CoinSpawner")
                {
                    // A coin spawner blocks coins for the next ten moving platforms. Only nine of
                    // those come before the next powerup platform, which sets this counter again.
                    coinSpawnSkip = 10;
                }
                else
                {
                    coinSpawnSkip = 0;
                }

                platform.SetToStatic(0, 0);
                platform.powerup = powerup;
                break;
            }
        }
    }

    Platform CreatePlatform(UnityEngine.Object prefab)
    {
        // Each new platform is parented under this manager and starts inactive, so
        // GetInactivePlatform can hand it out.
        Platform generatedPlatform = UnityEngine.Object.Instantiate(prefab) as Platform;
        generatedPlatform.transform.parent = transform;
        generatedPlatform.gameObject.SetActive(false);
        platforms.Add(generatedPlatform);
        return generatedPlatform;

    }

}
