/*
 * A platform that eases toward a target x taken from a four-slot cycle, dips when something lands
 * on it or while it overlaps a "MoveDownObject" trigger, and can be widened or pinned for a while
 * by powerups. FixedTick moves the rigidbody. Tick places a visual transform between the last two
 * physics positions and drives the shadow, coin, powerup pickup and swaying props from that point.
 * Setup runs after Awake each time the platform is placed; it rolls the width and end sprites and
 * scatters props into the activeProps slots that CachePlatform builds. Width changes go through
 * SetupSize, which updates the collider on the physics path and the sprites on the visual path.
 */
using System.Collections.Generic;
using UnityEngine;

public class Platform : MonoBehaviour
{
    public Transform interpolation;
    public BoxCollider2D platformCollider;
    public Rigidbody2D platformRigidbody;
    public Animator platformAnimator;
    public Transform playerAnchor;
    public Transform playerFollowAnchor;
    public Transform swayTransform;
    public PlatformShadow shadow;
    public SpriteRenderer rightSprite;
    public SpriteRenderer leftSprite;
    public Transform middle;
    public Transform physicsMiddle;
    public Transform rightAnchor;
    public Transform leftAnchor;
    public float sizeMultiplier;
    public List<Sprite> endSprites;
    public List<Prop> props;

    public Vector2 propRandomAmount = new Vector2(2, 5);
    public float endsSize = 0.3f;

    [HideInInspector]
    public bool isMoving = false; //platform is moving or not

    public PoolObject coin;
    [HideInInspector]
    public PoolObject powerup;
    public ActiveProp[] activeProps;

    /// <summary>
    /// X offsets that SetTarget steps through. Awake fills them as left, centre, right, centre, so
    /// the platform swings back through the middle.
    /// </summary>
    private float[] positions = new float[4];

    /// <summary>
    /// Downward dip after a landing, in world units. It shrinks by one unit per second of physics
    /// time.
    /// </summary>
    private float bumpOffset;
    /// <summary>
    /// Set to 2.5 while inside a "MoveDownObject" trigger, otherwise 0. It is subtracted from the
    /// target y together with bumpOffset.
    /// </summary>
    private float killOffset;

    private int direction;
    private Vector3 target;
    /// <summary>
    /// Slot in positions that target.x currently comes from.
    /// </summary>
    private int currentIndex;
    private float sizeModifier;
    /// <summary>
    /// The rolled width, which the platform returns to when the enlarge powerup ends. currentSize
    /// is written only on the visual path of SetupSize.
    /// </summary>
    private float startSize;
    private float currentSize;

    private Transform platformTransform;
    private Vector3 lastSwayPos;

    private Transform playerTransform;
    private Vector3 coinOffset = new Vector3(0, 0.75f, -2);

    /// <summary>
    /// Lerp parameter from 0 to 1. UpdateVisuals advances it and UpdateMovement reads it, so
    /// sprites and collider share one value.
    /// </summary>
    private float enlargeTimer = 0;
    private bool enlarge = false;

    private bool isStatic = false;
    /// <summary>
    /// Replaces target.x while isStatic is set.
    /// </summary>
    private float staticTargetX = 0;

    /// <summary>
    /// Set when powerupDuration runs out. It turns the enlarge lerp back toward startSize instead
    /// of width 4.
    /// </summary>
    private bool powerupEnded;
    private float powerupDuration = 0;

    /// <summary>
    /// Chooses between writing the transform directly and calling MovePosition in UpdateMovement.
    /// Visual work in UpdateVisuals is also skipped while this is false.
    /// </summary>
    private bool isVisible = false;
    private bool playerIsOnPlatform = false;
    /// <summary>
    /// Rigidbody position before the latest physics step. Together with the current transform it
    /// brackets the interpolation.
    /// </summary>
    private Vector3 lastPos;
    private Camera mainCamera;

    void Awake ()
    {
        mainCamera = GameManager.Instance.renderInfo.mainCamera;

        platformTransform = transform;

        positions[0] = -LevelManager.Instance.distanceBetweenPlatforms;
        positions[1] = 0;
        positions[2] = LevelManager.Instance.distanceBetweenPlatforms;
        positions[3] = 0;
    }

    public void Setup (float lengthModifier, int platformIndex, float minSize, float maxSize, float minRand, float maxRand)
    {
        sizeModifier = lengthModifier;

        enlarge = false;

        target = platformTransform.position;
        // Maps the spawn x to a slot. With spacing d, x = -d gives 0, x = 0 gives 1 and x = d
        // gives 2. A centred platform therefore moves right on its first SetTarget.
        currentIndex =  Mathf.RoundToInt(target.x / LevelManager.Instance.distanceBetweenPlatforms) + 1;

        leftSprite.sprite = endSprites[Random.Range(0, endSprites.Count)];
        rightSprite.sprite = endSprites[Random.Range(0, endSprites.Count)];

        // Cleared so the coin does not chase an earlier object until a new collision sets it
        // again.
        playerTransform = null;

        // Must run before SetupProps, because its visual SetupSize call sets the currentSize that
        // limits which props fit.
        SetupPlatform(minSize, maxSize, minRand, maxRand);
        SetupProps(platformIndex, currentSize);

        // Resets the lag so props do not swing in from the platform's previous location.
        swayTransform.localPosition = Vector3.zero;
        lastSwayPos = swayTransform.position;

        playerIsOnPlatform = false;

        if (coin)
        {
            coin.transform.localPosition = coinOffset;
        }
        if (powerup)
        {
            powerup.transform.position = interpolation.transform.position + coinOffset;
        }
    }

    public void Tick(float speed)
    {
        // The visibility check runs every frame, before UpdateVisuals reads it.
        isVisible = IsVisibleFrom(platformTransform.position.y, mainCamera);
        UpdateVisuals();

    }

	public void FixedTick (float speed)
    {
        UpdateMovement(speed);
	}

    void UpdateMovement (float speed)
    {
        Vector3 pos = platformRigidbody.position;
        lastPos = pos;

        // Counts the landing dip back to zero. For example, a dip of 0.4 is gone after 0.4 seconds
        // of fixed steps.
        if (bumpOffset > 0)
        {
            bumpOffset -= Time.fixedDeltaTime;
            if (bumpOffset < 0)
            {
                bumpOffset = 0;
            }
        }

        if (enlarge)
        {
            if (powerupEnded)
            {
                // Passes true so the collider follows the same lerp that UpdateVisuals applies to
                // the sprites. Both lerp from currentSize, which only the visual path updates.
                SetupSize(Mathf.Lerp(currentSize, startSize, enlargeTimer), true);
            }
            else
            {
                SetupSize(Mathf.Lerp(currentSize, 4, enlargeTimer), true);
            }
            
        }

        if (isStatic == false)
        {
            // Eases toward the target, lowered by both dips. The factor is a fraction of the
            // remaining gap per step; for example, speed 10 with a 0.02 s step covers 20%.
            pos = Vector3.Lerp(pos, target + new Vector3(0, -bumpOffset - killOffset, 0), Time.deltaTime * speed);

            if (isVisible)
            {
                platformTransform.position = pos;
            }
            else
            {
                platformRigidbody.MovePosition(pos);
            }
        }
        else
        {
            Vector3 staticTarget = target;
            staticTarget.x = staticTargetX;
            // While pinned, the platform eases at a fixed rate of 8 toward staticTargetX, and the
            // speed argument is ignored.
            pos = Vector3.Lerp(pos, staticTarget + new Vector3(0, -bumpOffset - killOffset, 0), Time.deltaTime * 8);

            if (isVisible)
            {
                platformTransform.position = pos;
            }
            else
            {
                platformRigidbody.MovePosition(pos);
            }
        }
    }

    public void UpdateVisuals ()
    {
        // Fraction of a physics step that has elapsed since the last one. For example, 0.01 s past
        // fixedTime with a 0.02 s step gives 0.5, so interpolation sits halfway between lastPos
        // and the current position.
        float alpha = (Time.time - Time.fixedTime) / Time.fixedDeltaTime;
        bool playerDied = GameplayManager.Instance.GetState() == GameplayState.died;

        interpolation.position = Vector3.Lerp(lastPos, transform.position, alpha);

        Vector3 pos = interpolation.position;

        // One countdown ends both powerups. It unpins the platform and restarts enlargeTimer so
        // the size lerps back to startSize.
        if (powerupDuration > 0)
        {
            powerupDuration -= Time.deltaTime;
            if (powerupDuration <= 0)
            {
                powerupDuration = 0;
                powerupEnded = true;
                isStatic = false;
                enlargeTimer = 0;
            }
        }

        if (enlarge)
        {
            // The timer reaches 1 after one second. Because the lerp base currentSize is rewritten
            // every frame, the width eases in rather than changing linearly.
            if (enlargeTimer < 1)
            {
                enlargeTimer += Time.deltaTime;
                if (enlargeTimer > 1)
                {
                    enlargeTimer = 1;
                }
            }

            if (powerupEnded)
            {
                SetupSize(Mathf.Lerp(currentSize, startSize, enlargeTimer), false);
            }
            else
            {
                SetupSize(Mathf.Lerp(currentSize, 4, enlargeTimer), false);
            }
        }

        // While an object has touched the platform, an active coin still parented to interpolation
        // flies toward it at 25 units per second. A coin that has been reparented elsewhere is
        // dropped from this platform.
        if (playerTransform && coin && !playerDied)
        {
            if (coin.transform.parent != interpolation)
            {
                coin = null;
            }
            else if (coin.gameObject.activeSelf)
            {
                coin.transform.position = Vector3.MoveTowards(coin.transform.position, playerTransform.position, Time.deltaTime * 25);
            }
            
        }
        else if (coin && playerDied)
        {
            coin.transform.position = Vector3.MoveTowards(coin.transform.position, interpolation.position + coinOffset, Time.deltaTime * 25);
        }

        if (powerup)
        {
            powerup.transform.position = pos + coinOffset;
        }

        // The shadow, sway and prop rotation below only run while the platform is near the screen.
        if (isVisible == false)
        {
            return;
        }

        shadow.Tick(pos, Vector2.Distance(rightAnchor.position, leftAnchor.position));

        // The sway point trails the platform at a rate of 7 per second.
        Vector3 newSway = Vector3.Lerp(lastSwayPos, pos, Time.deltaTime * 7);
        swayTransform.position = newSway;

        lastSwayPos = newSway;

        // This vector points up and tilts against the sway lag. Each prop scales its x by swayRate
        // (-1 to 1), so a negative rate leans the other way. The prop's start rotation is then
        // reapplied on top.
        Vector3 lookDir = (pos - (newSway - Vector3.up));
        for (int i = 0; i < activeProps.Length; i++)
        {
            ActiveProp prop = activeProps[i];

            if (prop.prop != null && prop.sway)
            {
                Vector3 localLookDir = lookDir;
                localLookDir.x *= prop.swayRate;

                prop.prop.up = localLookDir;
                prop.prop.rotation *= prop.startRot;
            }
        }
    }

    /// <summary>
    /// Restarts growth toward width 4, lasting for duration seconds.
    /// </summary>
    public void Enlarge (float duration)
    {
        enlargeTimer = 0;
        enlarge = true;

        powerupEnded = false;
        powerupDuration = duration;
    }

    /// <summary>
    /// Pins x at offset until duration elapses. It shares powerupDuration with Enlarge, so calling
    /// one resets the other's countdown.
    /// </summary>
    public void SetToStatic (float offset, float duration)
    {
        isStatic = true;
        staticTargetX = offset;

        powerupEnded = false;
        powerupDuration = duration;
    }

    public void SetToMoving ()
    {
        isStatic = false;
    }

    /// <summary>
    /// Advances the slot and wraps it. For example, slot 2 (x = d) goes to 3 (x = 0), then to 0 (x
    /// = -d).
    /// </summary>
    public void SetTarget ()
    {
        currentIndex++;
        if (currentIndex > positions.Length -1)
        {
            currentIndex = 0;
        }

        target.x = positions[currentIndex];
    }

    public Vector3 GetTarget ()
    {
        return target;
    }

    /// <summary>
    /// Moves both anchors to the landing point. After a teleport, their local x is set to 0,
    /// centring them on the platform. The caller receives playerAnchor.
    /// </summary>
    public Transform PlayerLandedOnPlatform(Vector3 position, bool justTeleported)
    {
        playerFollowAnchor.position = playerAnchor.position = position;

        if (justTeleported)
        {
            Vector3 pos = playerFollowAnchor.localPosition;
            pos.x = 0;
            playerFollowAnchor.localPosition = pos;
            playerAnchor.localPosition = pos;
        }
        return playerAnchor;
    }

    /// <summary>
    /// Checks only x, strictly inside currentSize around the transform. For example, width 2 at x =
    /// 1 accepts 0 &lt; x &lt; 2, and the edges count as outside.
    /// </summary>
    public bool IsInsidePlatform(Vector3 pos)
    {
        float minX = platformTransform.position.x - currentSize * 0.5f;
        float maxX = platformTransform.position.x + currentSize * 0.5f;

        if (pos.x < maxX && pos.x > minX)
        {
            return true;
        }
        return false;
    }

    public void ScaleDown ()
    {
        platformAnimator.SetTrigger("Scale Down");
    }

    public void ResetPlatform ()
    {
        LevelManager.Instance.ResetPlatform(this, false);
    }

    /// <summary>
    /// Checks only y, with a 2-unit margin beyond the camera's bottom and top edges.
    /// </summary>
    public bool IsVisibleFrom(float yPos, Camera camera)
    {
        float screenTop = camera.ScreenToWorldPoint(new Vector3(0, camera.pixelHeight, 0)).y;
        float screenBottom = camera.ScreenToWorldPoint(Vector3.zero).y;

        if (yPos + 2 > screenBottom && yPos - 2 < screenTop)
        {
            return true;
        }

        return false;
    }

    /// <summary>
    /// Clamps the scaled random range into the size limits. For example, minRand 2, maxRand 4,
    /// modifier 0.8 and limits 1.5 to 3 give 1.6 to 3. The rolled width is rounded to one decimal.
    /// Both SetupSize calls make physics and visuals agree and set currentSize.
    /// </summary>
    void SetupPlatform(float minSize, float maxSize, float minRand, float maxRand)
    {
        killOffset = 0;
        powerupDuration = 0;
        float min = Mathf.Clamp(minRand * sizeModifier, minSize, maxSize);
        float max = Mathf.Clamp(maxRand * sizeModifier, minSize, maxSize);
        startSize = Random.Range(min, max);
        startSize = Mathf.Round(startSize * 10) / 10;
        SetupSize(startSize, false);
        SetupSize(startSize, true);
    }

    void SetupProps (int platformIndex, float platformWidth)
    {
        for (int i = 0; i < props.Count; i++)
        {
            props[i].sprite.gameObject.SetActive(false);
        }

        // The integer Random.Range excludes its upper bound, so (2, 5) yields 2 to 4.
        int propCount = Random.Range((int)propRandomAmount.x, (int)propRandomAmount.y);
        // The factor is 1 for any index below 200 after CeilToInt, and 0 from 200 on. There, the
        // clamp below leaves exactly one placement attempt.
        propCount = propCount * Mathf.CeilToInt(Mathf.InverseLerp(200, 70, platformIndex));
        if (propCount < 1)
        {
            propCount = 1;
        }

        for (int i = 0; i < propCount; i++)
        {
            // The same prop can be drawn twice. A redraw just repositions it, which also lowers
            // the shown count.
            int randomProp = Random.Range(0, props.Count);
            Prop prop = props[randomProp];

            // Props wider than the platform are skipped, so the shown count can be lower than
            // propCount.
            if (prop.sprite.bounds.size.x > platformWidth)
            {
                continue;
            }

            if (prop.canBeFlipped)
            {
                if (Random.value > 0.5f)
                {
                    prop.sprite.flipX = true;
                }
                else
                {
                    prop.sprite.flipX = false;
                }
            }

            // The x range scales with the middle's current x scale times 0.1.
            float posX = Random.Range(prop.positionRandomX.x * middle.transform.localScale.x * 0.1f, prop.positionRandomX.y * middle.transform.localScale.x * 0.1f);
            float posY = Random.Range(prop.positionRandomY.x, prop.positionRandomY.y);

            prop.sprite.transform.localPosition = new Vector3(posX, posY, 0);
            prop.sprite.transform.rotation = Quaternion.Euler(0, 0, Random.Range(prop.rotateRandom.x, prop.rotateRandom.y));
            prop.sprite.gameObject.SetActive(true);
        }

        // Packs the active props, in props order, into the front of activeProps. This needs a slot
        // for each active prop. Each follow point is moved onto its prop so SetupSize can carry
        // the prop as the middle rescales.
        int arrayIndex = 0;
        for (int i = 0; i < props.Count; i++)
        {
            if (props[i].sprite.gameObject.activeSelf)
            {
                activeProps[arrayIndex].prop = props[i].sprite.transform;
                activeProps[arrayIndex].sway = props[i].sway;
                activeProps[arrayIndex].swayRate = props[i].swayRate;
                activeProps[arrayIndex].startRot = props[i].sprite.transform.rotation;
                activeProps[arrayIndex].followPoint.position = props[i].sprite.transform.position;

                arrayIndex++;
            }
        }
        // Emptied slots are skipped by UpdateVisuals and SetupSize.
        for (int i = arrayIndex; i < activeProps.Length; i++)
        {
            activeProps[i].prop = null;
        }
    }

    void SetupSize(float newSize, bool fixedUpdate)
    {
        // When the ends alone are wider than newSize, the ends shrink instead. For example,
        // endsSize 0.3 and newSize 0.5 give -0.1, which becomes 0.2, so endScale is 0.8 and the
        // middle scale is 0.
        float middleLength = newSize - endsSize * 2;
        float endScale = 1;

        if (middleLength < 0)
        {
            middleLength = -middleLength * 2;
            endScale = 1 - middleLength;
            middleLength = 0;
        }

        // The physics path sizes the collider and physicsMiddle. The visual path scales the middle
        // sprite and snaps the end sprites to the anchors.
        if (fixedUpdate)
        {
            platformCollider.size = new Vector2(newSize, platformCollider.size.y);
            physicsMiddle.localScale = new Vector3(middleLength * sizeMultiplier, 1, 1);
        }
        else
        {
            middle.localScale = new Vector3(middleLength * sizeMultiplier, 1, 1);

            rightSprite.transform.localScale = new Vector3(endScale, 1, 1);
            leftSprite.transform.localScale = new Vector3(endScale, 1, 1);

            rightSprite.transform.position = rightAnchor.position;
            leftSprite.transform.position = leftAnchor.position;
        }

        if (fixedUpdate)
        {
            // Keeps playerAnchor on playerFollowAnchor after the physics rescale.
            playerAnchor.position = playerFollowAnchor.position;
        }
        else
        {
            for (int i = 0; i < activeProps.Length; i++)
            {
                if (activeProps[i].prop)
                {
                    // Props ride on follow points under the middle, so they stay in place relative
                    // to it as it scales.
                    activeProps[i].prop.position = activeProps[i].followPoint.position;
                }
            }

            currentSize = newSize;
        }
    }

    void OnCollisionEnter2D(Collision2D col)
    {
        // Only the first contact dips the platform. The relative y velocity is scaled by 0.1 and
        // clamped to 0 to 0.6; for example, 4 gives a 0.4 dip. Any colliding object becomes the
        // coin's chase target.
        if (playerIsOnPlatform == false)
        {
            bumpOffset = Mathf.Clamp(col.relativeVelocity.y * 0.1f, 0, 0.6f);
        }
        
        playerTransform = col.transform;
        playerIsOnPlatform = true;
    }

    void OnCollisionExit2D(Collision2D col)
    {
        playerIsOnPlatform = false;
    }

    void OnTriggerEnter2D (Collider2D col)
    {
		// A "DespawnObject" hands the platform back to LevelManager, while a "MoveDownObject"
		// lowers it until the trigger exits.
		if (col.gameObject.CompareTag("DespawnObject"))
        {
            LevelManager.Instance.ResetPlatform(this, true);
        }
        else if (col.gameObject.CompareTag("MoveDownObject"))
        {
            killOffset = 2.5f;
        }
    }

    void OnTriggerExit2D (Collider2D col)
    {
        if (col.gameObject.CompareTag("MoveDownObject"))
        {
            killOffset = 0;
        }
    }

    /// <summary>
    /// Editor context menu helper. It finds child parts by name and rebuilds activeProps with
    /// propRandomAmount.y slots, each with a new follow point under the middle. props must have at
    /// least that many entries.
    /// </summary>
    [ContextMenu("Cache Platform")]
    public void CachePlatform ()
    {
        platformCollider = GetComponent<BoxCollider2D>();
        platformRigidbody = GetComponent<Rigidbody2D>();
        platformAnimator = GetComponent<Animator>();

        middle = transform.FindChild("Middle");
        rightAnchor = middle.FindChild("RightAnchor");
        leftAnchor = middle.FindChild("LeftAnchor");

        rightSprite = transform.FindChild("Right").GetComponent<SpriteRenderer>();
        leftSprite = transform.FindChild("Left").GetComponent<SpriteRenderer>();

        if (activeProps != null)
        {
            for (int i = 0; i < activeProps.Length; i++)
            {
                Destroy(activeProps[i].followPoint);
            }
        }

        activeProps = new ActiveProp[(int)propRandomAmount.y];
        for (int i = 0; i < propRandomAmount.y; i++)
        {
            GameObject followPoint = new GameObject();
            followPoint.transform.SetParent(middle.transform);
            followPoint.name = "FollowPoint" + i;

            ActiveProp prop = new ActiveProp();
            prop.followPoint = followPoint.transform;
            prop.sway = props[i].sway;
            prop.sprite = props[i].sprite;

            activeProps[i] = prop;
        }
    }

    [System.Serializable]
    public class Prop
    {
        public SpriteRenderer sprite;
        public bool canBeFlipped;
        public bool sway;
        [Range(-1, 1)]
        public float swayRate;
        public Vector2 rotateRandom;
        public Vector2 positionRandomX;
        public Vector2 positionRandomY;
    }

    [System.Serializable]
    public class ActiveProp
    {
        public Transform prop;
        public Transform followPoint;
        public bool sway;
        public float swayRate;
        public Quaternion startRot;
        public SpriteRenderer sprite;
    }
}
