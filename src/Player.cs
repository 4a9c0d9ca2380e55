using UnityEngine;

/// <summary>
/// The run. Standing, the player rides the player anchor of its platform. A jump goes straight up
/// while the platforms keep moving and comes down on the row above; it lands only if that platform
/// is under it then, otherwise it falls and the run is over. Moved by its own code in FixedTick.
/// </summary>
public class Player : MonoBehaviour
{
    public Character character;
    public float jumpVelocity = 24;
    public float gravity = 100;
    public float cannonSpeed = 25;

    enum MoveState
    {
        standing,
        jumping,
        falling,
        cannon,
        fallen
    }

    private MoveState moveState;
    private Platform currentPlatform;
    private Platform targetPlatform;
    private int currentRow;
    private int targetRow;
    private float velocity;
    private float fallRotation;
    private bool holding;
    private bool died;

    private Vector3 startPosition;
    private Vector3 startScale;
    // Height of the player above a platform it stands on, taken from its start on the ground (row 0).
    private float standHeight;
    private Rigidbody2D playerRigidbody;
    private string characterAsset;

    public void Setup()
    {
        startPosition = transform.position;
        startScale = transform.localScale;
        standHeight = startPosition.y;
        playerRigidbody = GetComponent<Rigidbody2D>();

        LoadCharacter();
    }

    public void Tick()
    {
        // A tap on the level jumps; menus and popups take taps while they are up or moving.
        bool uiShown = UIManager.Instance.IsAnyMenuActive() || UIManager.Instance.IsAnyMenuInTransition() || UIManager.Instance.IsAnyPopupActive();
        if (moveState == MoveState.standing && !uiShown && GameplayManager.Instance.GetState() == GameplayState.playing && Input.GetMouseButtonDown(0))
        {
            Jump();
        }

        if (moveState == MoveState.standing && currentPlatform == null)
        {
            // Squashes while the jump button of the play screen is held down.
            Vector3 scale = holding ? Vector3.Scale(startScale, new Vector3(1.1f, 0.9f, 1)) : startScale;
            transform.localScale = Vector3.Lerp(transform.localScale, scale, Time.deltaTime * 15);
        }
    }

    public void FixedTick()
    {
        if (moveState == MoveState.jumping || moveState == MoveState.falling)
        {
            UpdateJump();
        }
        else if (moveState == MoveState.cannon)
        {
            UpdateCannon();
        }
        else
        {
            velocity = 0;
        }

        // The velocity lets a platform's contact read the landing speed for its bump.
        if (playerRigidbody)
        {
            playerRigidbody.position = transform.position;
            playerRigidbody.velocity = new Vector2(0, velocity);
        }
    }

    public void Jump()
    {
        if (moveState != MoveState.standing)
        {
            return;
        }

        transform.parent = null;
        transform.localScale = startScale;
        holding = false;

        targetRow = currentRow + 1;
        targetPlatform = GetPlatformOnRow(targetRow);
        velocity = jumpVelocity;
        moveState = MoveState.jumping;

        character.Jump();
    }

    public void Hold(bool holding)
    {
        this.holding = holding;
    }

    public void Resurrect()
    {
        Platform platform = GetPlatformOnRow(currentRow);
        if (platform == null)
        {
            Restart();
            return;
        }

        died = false;
        LevelManager.Instance.cameraAim.MoveToResurrectPlatform(platform.transform.position);

        transform.rotation = Quaternion.identity;
        transform.position = new Vector3(platform.transform.position.x, platform.transform.position.y + standHeight, startPosition.z);
        Land(platform, currentRow, true);
        character.Restart(transform.position);
    }

    public void SkipToScore(int score)
    {
        transform.parent = null;
        transform.localScale = startScale;
        holding = false;

        targetRow = score;
        moveState = MoveState.cannon;
        character.ShootWithCannon(true);
    }

    public void Restart()
    {
        transform.parent = null;
        transform.position = startPosition;
        transform.rotation = Quaternion.identity;
        transform.localScale = startScale;

        moveState = MoveState.standing;
        currentPlatform = null;
        targetPlatform = null;
        currentRow = 0;
        velocity = 0;
        fallRotation = 0;
        holding = false;
        died = false;

        LoadCharacter();
        character.Restart(startPosition);
    }

    void UpdateJump()
    {
        float delta = Time.fixedDeltaTime;
        Vector3 pos = transform.position;

        velocity -= gravity * delta;
        pos.y += velocity * delta;

        // Rows are 2 units apart, as LevelManager places them.
        float landY = (targetPlatform ? targetPlatform.transform.position.y : targetRow * 2f) + standHeight;

        if (moveState == MoveState.jumping && velocity < 0 && pos.y <= landY)
        {
            if (targetPlatform && targetPlatform.IsInsidePlatform(pos))
            {
                pos.y = landY;
                transform.position = pos;
                Land(targetPlatform, targetRow, false);
                return;
            }
            moveState = MoveState.falling;
        }

        transform.position = pos;

        if (moveState == MoveState.falling)
        {
            // Tumbling tilts the character, which gives it its scared face.
            fallRotation += 360 * delta;
            transform.rotation = Quaternion.Euler(0, 0, fallRotation);

            // Dies once it has dropped past the row it jumped from; stops well below the screen.
            if (pos.y < landY - 12f)
            {
                moveState = MoveState.fallen;
            }
            if (!died && pos.y < landY - 2f)
            {
                died = true;
                GameplayManager.Instance.SetState(GameplayState.died);
            }
        }
    }

    void UpdateCannon()
    {
        Vector3 pos = transform.position;
        float landY = targetRow * 2f + standHeight;

        // Flies to the centre column, where LevelManager places the skip target static.
        pos = Vector3.MoveTowards(pos, new Vector3(0, landY, pos.z), cannonSpeed * Time.fixedDeltaTime);
        transform.position = pos;

        if (pos.y >= landY)
        {
            // The target row is placed once the rows below have left the screen; until then it waits.
            Platform platform = GetPlatformOnRow(targetRow);
            if (platform)
            {
                character.ShootWithCannon(false);
                Land(platform, targetRow, true);
            }
        }
    }

    void Land(Platform platform, int row, bool teleported)
    {
        transform.rotation = Quaternion.identity;
        Transform anchor = platform.PlayerLandedOnPlatform(transform.position, teleported);
        transform.parent = anchor;
        transform.localPosition = Vector3.zero;

        currentPlatform = platform;
        currentRow = row;
        fallRotation = 0;
        moveState = MoveState.standing;

        GameplayManager.Instance.UpdateScore(platform.interpolation);
        character.Land();
    }

    Platform GetPlatformOnRow(int row)
    {
        if (currentPlatform && currentPlatform.gameObject.activeSelf && RowOf(currentPlatform) == currentRow && row >= currentRow)
        {
            Platform[] platforms = LevelManager.Instance.GetClosestPlatforms(currentPlatform, row - currentRow + 1, true);
            Platform platform = platforms[platforms.Length - 1];
            if (platform && RowOf(platform) == row)
            {
                return platform;
            }
        }

        // From the ground, in the cannon, or once the last platform was recycled.
        Platform[] allPlatforms = FindObjectsOfType<Platform>();
        for (int i = 0; i < allPlatforms.Length; i++)
        {
            if (allPlatforms[i].gameObject.activeInHierarchy && RowOf(allPlatforms[i]) == row)
            {
                return allPlatforms[i];
            }
        }
        return null;
    }

    int RowOf(Platform platform)
    {
        return Mathf.RoundToInt(platform.GetTarget().y / 2f);
    }

    /// <summary>
    /// Swaps in the model of the selected character; a model that does not load keeps the one the
    /// player has.
    /// </summary>
    void LoadCharacter()
    {
        GameManager.Character selected = GameManager.Instance.GetSelectedCharacter();
        if (selected == null || selected.asset == characterAsset)
        {
            return;
        }

        GameObject model = Resources.Load("Characters/" + selected.asset, typeof(GameObject)) as GameObject;
        if (model == null || model.GetComponent<Character>() == null)
        {
            return;
        }

        if (character)
        {
            Destroy(character.gameObject);
        }
        GameObject instance = Instantiate(model);
        instance.transform.SetParent(transform, false);
        instance.SetActive(true);
        character = instance.GetComponent<Character>();
        characterAsset = selected.asset;
    }
}
