/*
 * Runs a horizontally scrolling character picker. Initialize builds one tappable root, lock icon,
 * loading spinner and indicator dot per character from GameManager's list. Setup resets them and
 * snaps to the saved selection. Each LateTick picks the nearest or forced character, slides the
 * row to it and scales the models by their distance from the centre. It also loads character
 * assets within five places of the selection and releases those further out, asynchronously
 * through ResourceManager with CharacterLoaded as callback. Purchase, use, share and help buttons
 * act on the character at selectedCharacterIndex, and unlock events refresh the lock visuals and
 * labels.
 */
using System;
using System.Collections.Generic;
using DarkTonic.MasterAudio;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class Menu_Characters : Menu
{
    /// <summary>
    /// Scene references; the templates are cloned once per character in Initialize.
    /// </summary>
    [Header("Components")]
    public Animator menuAnimator;
    public Animator shareButton;
    public Animator helpButton;
    public GridLayoutGroup characterGrid;
    public RectTransform charactersRoot;
    public ScrollRect scrollRect;
    public Transform loadingAnimatorTemplate;

    public RectTransform lockedIconTemplate;
    public GameObject lockedRoot;
    public TextMeshProUGUI prizeLabel;
    public GameObject playRoot;
    public TextMeshProUGUI characterLabel;
    public Transform iconRoot;
    public TextMeshProUGUI amountLabel;
    public Menu_Character_Indicator indicatorTemplate;

    public RectTransform leftAnchor, rightAnchor;

    [Header("Settings")]
    public float characterSpacing = 230;
    public float unselectedOffset;
    public float selectedOffset;
    public float characterUnSelectedScale = 450;
    public float characterSelectedScale = 600;

    /// <summary>
    /// Per-character state, indexed in step with characterTypes and characterIndicators.
    /// </summary>
    [System.Serializable]
    public class CharacterInstance
    {
        public ResourceManager.ResourceObject resource;
        public Character characterAnimation;
        public GameManager.Character character;
        public RectTransform characterRoot;
		public Transform characterTransform;
		public RectTransform lockedIcon;
        public SpriteRenderer lockedSprite;
        public Transform loadingAnimator;
		[HideInInspector]
        public bool selected;
		[HideInInspector]
        public bool loading;
	}

	private Popup_SpecialCharacterHelp specialCharacterHelpPopup;
	private GameManager.Background currentBackground;
	private Animator iconAnimator;
	/// <summary>
	/// Index into characters of the centred character, which is what every button handler acts on.
	/// </summary>
	private int selectedCharacterIndex;
	/// <summary>
	/// When true, FindSelection keeps the index set by a tap instead of recomputing it. OnDrag and
	/// Setup clear it.
	/// </summary>
	private bool forceMove;
    /// <summary>
    /// Local position charactersRoot moves toward so the selected root sits centred.
    /// </summary>
    private Vector3 scrollTarget;
    
	private List<CharacterInstance> characters = new List<CharacterInstance>();
    private Transform indicatorRoot;
    private Menu_Character_Indicator[] characterIndicators;
    private Vector3 selectedIndicatorScale = new Vector3(1.2f, 1.2f, 1.2f);
    private Vector3 deselectedIndicatorScale = new Vector3(0.9f, 0.9f, 0.9f);
    /// <summary>
    /// Anchor distance times 1.3, recomputed each LateTick to bound the indicator row.
    /// </summary>
    private float screenLength;

    private List<GameManager.Character> characterTypes;
    /// <summary>
    /// The character GameManager reports as selected; FindSelection snaps to it by id.
    /// </summary>
    private GameManager.Character selected;
    

    void Start()
    {
        Messenger.AddListener<GameEvent>( "Game Event", OnGameEvent ); 
    }

	/// <summary>
	/// Builds the per-character objects once; Setup only resets them later.
	/// </summary>
	public override void Initialize()
	{
		base.Initialize();

        indicatorRoot = indicatorTemplate.transform.parent;

		specialCharacterHelpPopup = FindObjectOfType<Popup_SpecialCharacterHelp>();

        // Cell width leaves room for an unselected model plus spacing: with the defaults, 450 +
        // 230 = 680.
        Vector2 cellSize = characterGrid.cellSize;
        cellSize.x = characterUnSelectedScale + characterSpacing;
        characterGrid.cellSize = cellSize;

        // Templates are switched on while cloning so the clones start active, and switched off
        // again once the loop ends.
        lockedIconTemplate.gameObject.SetActive(true);
        loadingAnimatorTemplate.gameObject.SetActive(true);

        characterTypes = GameManager.Instance.GetCharacters();

        characterIndicators = new Menu_Character_Indicator[characterTypes.Count];

        indicatorTemplate.gameObject.SetActive(true);

		for (int i = 0; i < characterTypes.Count; i++)
		{
			// Create empty gameobject to act as the character's root
			GameObject characterRoot = new GameObject();
			characterRoot.transform.SetParent(charactersRoot);
			characterRoot.transform.localScale = Vector3.one;
			characterRoot.transform.localPosition = Vector3.zero;
			CharacterInstance characterInstance = new CharacterInstance();
			characterInstance.character = characterTypes[i];
			characterInstance.characterRoot = characterRoot.AddComponent<RectTransform>();
            var indicator = Instantiate(indicatorTemplate);
            indicator.transform.SetParent(indicatorTemplate.transform.parent);
            indicator.transform.localScale = Vector3.one;
            characterIndicators[i] = indicator;
			characterInstance.lockedIcon = Instantiate(lockedIconTemplate);
			characterInstance.lockedSprite = characterInstance.lockedIcon.GetComponentInChildren<SpriteRenderer>(true);
			characterInstance.lockedIcon.SetParent(characterInstance.characterRoot);
			characterInstance.lockedIcon.localScale = Vector3.one;
			characterInstance.lockedIcon.localPosition = Vector3.zero;

            characterInstance.loadingAnimator = Instantiate(loadingAnimatorTemplate);
            characterInstance.loadingAnimator.SetParent(characterInstance.characterRoot);
            // The spinner starts invisible and LateTick grows it only while that character is
            // loading.
            characterInstance.loadingAnimator.localScale = Vector3.zero;
            characterInstance.loadingAnimator.localPosition = new Vector3(0, unselectedOffset, 0);

            // A fully transparent Image gives the empty root a raycast target so its Button can
            // receive taps.
            Button button = characterRoot.AddComponent<Button>();
			Image image = characterRoot.AddComponent<Image>();
			image.color = new Color(0, 0, 0, 0);
			// The lambda reads characterTransform at click time, so a tap on a character whose
			// model is not loaded passes null and is ignored.
			button.onClick.AddListener(() => { OnClickCharacter(characterInstance.characterTransform); });

            Menu_Character_Indicator.CharacterState state = GetIndicatorState(characterTypes[i]);

			characterIndicators[i].Setup(characterTypes[i].characterColor, state);

			characters.Add(characterInstance);
		}
        
        loadingAnimatorTemplate.gameObject.SetActive(false);
        lockedIconTemplate.gameObject.SetActive(false);
        indicatorTemplate.gameObject.SetActive(false);
    }

	/// <summary>
	/// Refreshes the state and visuals each time the menu is shown.
	/// </summary>
	public override void Setup()
	{
		base.Setup();

        // Indexes characterTypes by the instance index, so the list must keep the count and order
        // it had when Initialize ran.
        characterTypes = GameManager.Instance.GetCharacters();

        for (int i = 0; i < characters.Count; i++)
        {
            Menu_Character_Indicator.CharacterState state = GetIndicatorState(characterTypes[i]);

            characterIndicators[i].Setup(characterTypes[i].characterColor, state);

            characters[i].loading = false;
            // Clears all load state so CheckCharacters requests the models again.
            characters[i].loadingAnimator.localScale = Vector3.zero;
            characters[i].resource = null;
            characters[i].characterTransform = null;
            characters[i].selected = false;
            characters[i].character = characterTypes[i];
        }

	    selected = GameManager.Instance.GetSelectedCharacter(true);

		// Snaps to the character GameManager reports as selected instead of the nearest one, or a
		// character tapped on an earlier visit.
		forceMove = false;
		FindSelection(true);

	    UpdateAmountText();

        menuOpen = true;
    }

    private void UpdateAmountText()
    {
        // Fills the localized template's placeholder with unlocked/total, for example "12/30".
        amountLabel.text = Language.Get("MENU_CHARACTERS_UNLOCKED").Replace("<AMOUNT>", GameManager.Instance.GetCharactersUnlockedCount() + "/" + GameManager.Instance.GetCharacterCount(true));
    }

    /// <summary>
    /// Order decides precedence: the RANDOM id first, then the coin multiplier even if it is
    /// locked, then locked special characters as secret, then plain locked, else unlocked.
    /// </summary>
    private Menu_Character_Indicator.CharacterState GetIndicatorState(GameManager.Character character)
    {
        var state = Menu_Character_Indicator.CharacterState.unlocked;

        if (string.Equals(character.id, "RANDOM", StringComparison.Ordinal))
        {
            state = Menu_Character_Indicator.CharacterState.random;
        }
        else if (character.isCoinMultiplierCharacter)
        {
            state = Menu_Character_Indicator.CharacterState.coinDoubler;
        }
        else if (character.isSpecialCharacter && !character.isUnlocked)
        {
            state = Menu_Character_Indicator.CharacterState.secret;
        }
        else if (!character.isUnlocked)
        {
            state = Menu_Character_Indicator.CharacterState.locked;
        }
        return state;
    }

    public override void Tick()
	{
		base.Tick();

        // ResetShop clears menuOpen, which stops all per-frame work after leaving the menu.
        if (!menuOpen)
            return;
		
        // Escape acts as back only while no popup is open, so it does not close the menu behind a
        // popup.
        if(Input.GetKeyDown(KeyCode.Escape) && !UIManager.Instance.IsAnyPopupActive())
        {
            OnClickBack();
        }
    }

    /// <summary>
    /// dragging is set by OnDrag and OnDragEnd. snap means the row is gliding to scrollTarget.
    /// menuOpen gates Tick and LateTick.
    /// </summary>
    bool dragging = false;
    bool snap = false;
    bool menuOpen = false;

	/// <summary>
	/// Per-frame driver for the snapping, selection, model scaling, asset streaming, indicator row
	/// and share/help buttons.
	/// </summary>
	public override void LateTick()
	{
		base.LateTick();

        if (!menuOpen)
            return;

        // Once the inertia drops below 1000 after a drag, the ScrollRect is stopped and the row
        // takes over with its own glide.
        if (scrollRect.velocity.magnitude < 1000 && !dragging && !snap)
        {
            scrollRect.StopMovement();
            snap = true;
        }

        // While the menu's "In" animation on layer 0 is still playing, the row jumps straight to
        // the saved selection instead of gliding.
        bool instantSnap = menuAnimator.GetCurrentAnimatorStateInfo(0).IsName("In") && menuAnimator.GetCurrentAnimatorStateInfo(0).normalizedTime < 1;

        FindSelection(instantSnap);

        if (snap || instantSnap)
        {
            if (instantSnap)
            {
                charactersRoot.localPosition = scrollTarget;
            }
            else
            {
                // Glides at 2000 local units per second.
                charactersRoot.localPosition = Vector3.MoveTowards(charactersRoot.localPosition, scrollTarget, Time.deltaTime * 2000);
            }
        }

        // RANDOM never counts as unlocked here, so it never gets a background icon.
        bool characterIsUnlocked = characters[selectedCharacterIndex].character.id != "RANDOM" && characters[selectedCharacterIndex].character.isUnlocked;
        
        // Only the horizontal gap counts: the root's y is replaced by the scroll centre's y before
        // measuring.
        Vector2 distanceCheck = characters[selectedCharacterIndex].characterRoot.position;
        distanceCheck.y = scrollRect.transform.position.y;
        float distance = Vector2.Distance(scrollRect.transform.position, distanceCheck);

        // A background icon is created once the row has settled within 0.5 world units of centre
        // and no icon exists yet.
        if(!dragging && snap && !iconAnimator && distance < 0.5f)
        {
            if(characterIsUnlocked)
            {
                CreateBackground();
            }
        }
        else if (iconAnimator && dragging && distance > 0.5f)
        {
            iconAnimator.SetBool("Active", false);
            iconAnimator = null;
        }
        
        // If the row settles on a character with a different background, the old icon is hidden
        // and replaced.
        if (!dragging && snap && iconAnimator && characters[selectedCharacterIndex].character.background != currentBackground)
        {
            iconAnimator.SetBool("Active", false);
            iconAnimator = null;
            if (characterIsUnlocked)
            {
                CreateBackground();
            }
        }

        for (int i = 0; i < characters.Count; i++)
        {
            if (i == selectedCharacterIndex)
            {
                characterIndicators[i].Select();
                // Lerp at rate 5 eases indicator dots toward 1.2 when selected and 0.9 otherwise.
                characterIndicators[i].transform.localScale = Vector3.Lerp(characterIndicators[i].transform.localScale, selectedIndicatorScale, Time.deltaTime * 5);
            }
            else
            {
                characterIndicators[i].Deselect();
                characterIndicators[i].transform.localScale = Vector3.Lerp(characterIndicators[i].transform.localScale, deselectedIndicatorScale, Time.deltaTime * 5);
            }

            // Loads or releases this character depending on its distance in the list from the
            // selection.
            CheckCharacters(i);

            CharacterInstance characterInstance = characters[i];

            if (characterInstance.characterTransform)
            {
                Vector2 scrollCenter = scrollRect.transform.position;
                distanceCheck = characterInstance.characterRoot.position;
                scrollCenter.y = 0;
                distanceCheck.y = 0;

                // The world x-distance is used directly as the Lerp factor, which Mathf.Lerp
                // clamps to 0..1. At 0 the scale is 600, at 0.5 it is 525, and at 1 or more it is
                // 450.
                distance = Vector2.Distance(scrollCenter, distanceCheck);

                float targetScale = Mathf.Lerp(characterSelectedScale, characterUnSelectedScale, distance);
                Vector3 targetOffset = new Vector3(0, Mathf.Lerp(selectedOffset, unselectedOffset, distance), 0);

                characterInstance.characterTransform.localPosition = targetOffset;
                characterInstance.resource.resource.transform.localScale = new Vector3(targetScale, targetScale, targetScale);

                if (!characterInstance.character.isUnlocked)
                {
                    characterInstance.lockedIcon.localPosition = characterInstance.characterTransform.localPosition;
                    // The lock icon follows the model and scales with it: 0.001 × 600 gives 0.6 at
                    // centre.
                    characterInstance.lockedIcon.localScale = Vector3.one * (targetScale * 0.001f);
                }
            }
            else
            {
                // Without a loaded model the lock icon is hidden by scaling it to zero.
                characterInstance.lockedIcon.localScale = Vector3.zero;
            }

            if (characterInstance.loading)
            {
                characterInstance.loadingAnimator.localScale = Vector3.Lerp(characterInstance.loadingAnimator.localScale, Vector3.one * 0.7f, Time.deltaTime * 10);
                // The spinner grows to 0.7 and turns clockwise at 120 degrees per second while the
                // asset loads.
                characterInstance.loadingAnimator.Rotate(new Vector3(0, 0, -120 * Time.deltaTime));
            }
            else
            {
                // Unity's Vector3 comparison is approximate, so the shrinking stops once the scale
                // is close enough to zero.
                if(characterInstance.loadingAnimator.localScale != Vector3.zero)
                    characterInstance.loadingAnimator.localScale = Vector3.Lerp(characterInstance.loadingAnimator.localScale, Vector3.zero, Time.deltaTime * 10);
            }
        }

        screenLength = Vector2.Distance(leftAnchor.transform.position, rightAnchor.transform.position) * (2 - 0.7f);

        float maxPosition = -(characterIndicators[0].transform.position.x - screenLength);
        float minPosition = -(characterIndicators[characterIndicators.Length -1].transform.position.x + screenLength);

        // Shifting the root by the selected dot's offset brings that dot to world x 0. The shift
        // is clamped using the first and last dots' positions and screenLength, then eased at rate
        // 8.
        Vector3 offset = indicatorRoot.position - characterIndicators[selectedCharacterIndex].transform.position;

        offset.x = Mathf.Clamp(offset.x, minPosition, maxPosition);
        offset.y = indicatorRoot.position.y;

        indicatorRoot.position = Vector3.Lerp(indicatorRoot.position, offset, Time.deltaTime * 8);

        // Index 0 never gets a share or help button, and the animators must have finished
        // initializing before SetBool is called on them.
        if (selectedCharacterIndex < characters.Count && selectedCharacterIndex > 0 && shareButton.isInitialized && helpButton.isInitialized)
        {
            bool showShare = characters[selectedCharacterIndex].character.isUnlocked;
            bool showHelp = characters[selectedCharacterIndex].character.isSpecialCharacter;
            bool showInviteHelp = characters[selectedCharacterIndex].character.isSpecialCharacter;

            shareButton.SetBool("Active", showShare);
            // Share shows for unlocked characters; help shows only for locked special ones.
            helpButton.SetBool("Active", !showShare && (showInviteHelp || showHelp));
        }
        else
        {
            shareButton.SetBool("Active", false);
            helpButton.SetBool("Active", false);
        }
    }

	/// <summary>
	/// Matches the tapped model against loaded instances. The forceMove flag keeps FindSelection
	/// from overriding the choice until the next drag.
	/// </summary>
	public void OnClickCharacter(Transform characterTransform)
	{
		if (characterTransform == null)
			return;

		for (int i = 0; i < characters.Count; i++)
		{
			if (characterTransform == characters[i].characterTransform)
			{
				selectedCharacterIndex = i;
				forceMove = true;
                UpdateText();
                return;
			}
		}
	}

	/// <summary>
	/// Instantiates the animated background icon from Resources under Backgrounds/Icon_ plus the
	/// background's name, parented under iconRoot.
	/// </summary>
	public void CreateBackground()
	{
		currentBackground = characters[selectedCharacterIndex].character.background;
		iconAnimator = Instantiate(Resources.Load("Backgrounds/Icon_" + currentBackground, typeof(Animator))) as Animator;
		iconAnimator.transform.SetParent(iconRoot);
        iconAnimator.transform.localPosition = Vector3.zero;
        iconAnimator.transform.localScale = Vector3.one;
    }

	/// <summary>
	/// The coin-multiplier cost is checked last, so it wins over the special cost when both flags
	/// are set, matching UpdateText.
	/// </summary>
	public void OnClickPurchase()
	{
        int cost = MonetizationManager.Instance.characterCost;
	    if (characters[selectedCharacterIndex].character.isSpecialCharacter)
	    {
	        cost = MonetizationManager.Instance.specialCharacterCost;
	    }
	    if (characters[selectedCharacterIndex].character.isCoinMultiplierCharacter)
	    {
	        cost = MonetizationManager.Instance.coinMultiplierCharacterCost;
	    }

	    // ChangeDiamonds reports whether the balance covered the cost. On failure the buy-diamonds
	    // popup opens and nothing is unlocked.
	    bool success = GameManager.Instance.ChangeDiamonds(-cost, true, Vector2.zero, 0, false);

        if (success)
		{
			// Unlocking raises the game event that OnGameEvent uses to clear the lock visuals.
			GameManager.Instance.UnlockCharacter(characters[selectedCharacterIndex].character.id, true);
			SelectCurrentCharacter();
			AnalyticsManager.Instance.BoughtCharacter(characters[selectedCharacterIndex].character.id, false);
		    CloudManager.Instance.SaveToDisk();
		}
		else
		{
			UIManager.Instance.PopIn("POPUP_BUYDIAMONDS", false);
		}
	}

	/// <summary>
	/// Saves the selection, restarts gameplay, swaps to the play screen and releases the loaded
	/// models.
	/// </summary>
	public void OnClickUse()
	{
		SelectCurrentCharacter();

		if (iconAnimator)
			iconAnimator.SetBool("Active", false);

        GameplayManager.Instance.SetState(GameplayState.restart);
		UIManager.Instance.PushOut();
		UIManager.Instance.PushIn("MENU_PLAYSCREEN");
        ResetShop();
    }

	public void OnClickBack()
	{
		if (iconAnimator)
			iconAnimator.SetBool("Active", false);

		UIManager.Instance.PushIn("MENU_MAINSCREEN");
        ResetShop();
    }

	public void OnClickShare()
	{
		GameManager.Instance.ShareCharacter(characters[selectedCharacterIndex].character.id);
	}

	public void OnClickHelp()
	{
	    bool isCoinDoubler = characters[selectedCharacterIndex].character.isCoinMultiplierCharacter;
        if (isCoinDoubler)
        {
            UIManager.Instance.PopIn("POPUP_COINDOUBLER", false);
        }
        else
        {
            specialCharacterHelpPopup.SetCharacter(characters[selectedCharacterIndex].character);
            UIManager.Instance.PopIn("POPUP_SPECIALCHARACTERHELP", false);
        }
    }

	/// <summary>
	/// Cancels any glide and any tap-forced selection so the nearest character follows the finger.
	/// </summary>
	public void OnDrag()
	{
		snap = false;
		dragging = true;
		forceMove = false;
	}

	public void OnDragEnd()
	{
		dragging = false;
	}

    /// <summary>
    /// Releases every loaded model and marks the menu closed. It does nothing if the
    /// ResourceManager instance is gone.
    /// </summary>
    public void ResetShop()
    {
        if (!ResourceManager.Instance)
            return;

        menuOpen = false;
        for (int i = 0; i < characters.Count; i++)
        {
            if (characters[i].characterTransform)
            {
                ResourceManager.Instance.ResetResource(characters[i].resource, true);
                characters[i].loading = false;
                characters[i].characterTransform = null;
                characters[i].resource = null;
            }
        }
    }

	#region Character Spawning

	/// <summary>
	/// Keeps models loaded only within five places of the selection: with index 7 selected, indices
	/// 2 to 12 stay loaded. Returns true only when it released one this call.
	/// </summary>
	private bool CheckCharacters(int index)
	{
	    bool inRange = (index >= selectedCharacterIndex - 5) && (index <= selectedCharacterIndex + 5);

		// The loading flag stops duplicate requests while an asynchronous load is pending.
		if (!characters[index].loading && inRange && characters[index].characterTransform == null)
		{
            characters[index].loading = true;
            characters[index].resource = null;
			ResourceManager.Instance.GetResource("Characters/" + characterTypes[index].asset, characters[index].characterRoot.transform, characterSelectedScale, Vector3.zero, true, CharacterLoaded);
		}

		// A load still in progress is not released here; its characterTransform stays null until
		// CharacterLoaded runs.
		if (characters[index].characterTransform != null && !inRange)
		{
			characters[index].loading = false;
			ResourceManager.Instance.ResetResource(characters[index].resource, false);
			characters[index].resource = null;
			characters[index].characterTransform = null;
			return true;
		}

		return false;
	}

	/// <summary>
	/// Callback from ResourceManager. It finds the owning instance by comparing the resource's
	/// parent with each characterRoot.
	/// </summary>
	public void CharacterLoaded(ResourceManager.ResourceObject characterResource)
	{
        int index = 0;
        for (int i = 0; i < characters.Count; i++)
        {
            if (characterResource.parent == characters[i].characterRoot.transform)
            {
                characters[i].loading = false;
                index = i;
                break;
            }
        }

        CharacterInstance characterInstance = characters[index];
        characterInstance.resource = characterResource;
        characterInstance.characterAnimation = characterResource.resource.GetComponent<Character>();

        // Moves the model onto the UI layer so the menu camera renders it.
        characterInstance.characterAnimation.SetToUILayer("UI");
        characterResource.resource.SetLayerRecursively("UI");

        characterInstance.characterTransform = characterResource.root;
        characterInstance.resource.resource.transform.localPosition = Vector3.zero;

        if (!characterTypes[index].isUnlocked)
        {
			// Locked special characters that are not coin multipliers get the locked variant
			// flagged true.
			characterInstance.characterAnimation.SetToLocked(characterInstance.character.isSpecialCharacter && !characterInstance.character.isCoinMultiplierCharacter);

            characterInstance.lockedIcon.localPosition = characterInstance.characterTransform.localPosition;
            // Starts at the selected-size scale (0.6); LateTick rescales it by distance from the
            // next frame on.
            characterInstance.lockedIcon.localScale = Vector3.one * (characterSelectedScale * 0.001f);

			characterInstance.lockedIcon.gameObject.SetActive(true);
        }
		else
		{
			characterInstance.lockedIcon.gameObject.SetActive(false);
		}
	}

	#endregion

	void OnDisable()
	{
		// Unload all and destroy, we don't need to cache those because they're going to be fetched every time the UI opens it.
		for (int i = 0; i < characters.Count; i++)
		{
			if (characters[i].characterTransform)
			{
				ResourceManager.Instance.ResetResource(characters[i].resource, false);
				characters[i].characterTransform = null;
			}
		}
	}

    private void OnGameEvent(GameEvent gameEvent)
    {
        // Unity's overloaded equality makes this true once the component is destroyed, so messages
        // arriving afterwards are ignored, as are those while it is inactive.
        if (this == null || !gameObject.activeInHierarchy)
            return;

        if (gameEvent == GameEvent.UnlockedCharacter)
		{
		    for (int i = 0; i < characters.Count; i++)
			{
				if (characters[i].lockedIcon && characters[i].character.isUnlocked)
				{
					// Only characters with a loaded model are switched here; unloaded ones pick up
					// their state when CharacterLoaded runs.
					if (characters[i].characterAnimation)
					{
						characters[i].lockedIcon.gameObject.SetActive(false);
						characters[i].characterAnimation.SetToUnlocked();

                        characterIndicators[i].Setup(characters[i].character.characterColor, Menu_Character_Indicator.CharacterState.unlocked);
                    }
                }
			}

			bool unlocked = characters[selectedCharacterIndex].character.isUnlocked;
			lockedRoot.SetActive(!unlocked);
			playRoot.SetActive(unlocked);
			UpdateText();

		    UpdateAmountText();
        }
	}

	/// <summary>
	/// Persists the choice and refreshes selected so later snaps to the saved selection land on it.
	/// </summary>
	private void SelectCurrentCharacter()
	{
		GameManager.Instance.SelectCharacter(characters[selectedCharacterIndex].character.id, false);
        selected = GameManager.Instance.GetSelectedCharacter(true);
	}

	/// <summary>
	/// Chooses selectedCharacterIndex from a tap, the saved selection or proximity, then updates
	/// scrollTarget, the lock/play roots and the selected animations.
	/// </summary>
	private void FindSelection(bool snapToSelection)
	{
        if (characters.Count == 0)
            return;

		int oldValue = selectedCharacterIndex;

		if (!forceMove)
        {
            if (snapToSelection)
		    {
		        for (int i = 0; i < characters.Count; i++)
		        {
		            // If the saved id is not in the list, the index is left unchanged.
		            if (characters[i].character.id == selected.id)
		            {
		                selectedCharacterIndex = i;
		                break;
		            }
		        }
            }
            else
            {
                // The nearest root is measured in full 2D world distance. If none is under 5000,
                // index 0 is chosen.
                float minimumDistance = 5000;
                int closestIndex = 0;

                for (int i = 0; i < characters.Count; i++)
                {
                    float distance = Vector2.Distance(scrollRect.transform.position, characters[i].characterRoot.position);

                    if (distance < minimumDistance)
                    {
                        minimumDistance = distance;
                        closestIndex = i;
                    }
                }

                selectedCharacterIndex = closestIndex;
            }
        }

        scrollTarget = charactersRoot.localPosition;
        // Offsetting the container by minus the child's local x lines that child up with the
        // container's origin.
        scrollTarget.x = -characters[selectedCharacterIndex].characterRoot.localPosition.x;

        bool unlocked = characters[selectedCharacterIndex].character.isUnlocked;
        lockedRoot.SetActive(!unlocked);
        playRoot.SetActive(unlocked);

        // The selected flag pairs each +25 sorting bump with one -25, so repeated calls never
        // drift the lock sprite's order.
        if (characters[oldValue].characterAnimation && characters[oldValue].selected)
        {
            characters[oldValue].selected = false;
            characters[oldValue].characterAnimation.SetToDeselected();
            if (characters[oldValue].lockedSprite)
                characters[oldValue].lockedSprite.sortingOrder -= 25;
        }

        if (characters[selectedCharacterIndex].characterAnimation && !characters[selectedCharacterIndex].selected)
        {
            characters[selectedCharacterIndex].selected = true;
            characters[selectedCharacterIndex].characterAnimation.SetToSelected();
            if (characters[selectedCharacterIndex].lockedSprite)
                characters[selectedCharacterIndex].lockedSprite.sortingOrder += 25;
        }

        // Labels are rebuilt only when the index actually changes.
        if (oldValue != selectedCharacterIndex)
            UpdateText();
    }

    /// <summary>
    /// Builds the name and price labels as TextMeshPro rich text for the centred character.
    /// </summary>
    private void UpdateText()
	{
        bool isSpecial = characters[selectedCharacterIndex].character.isSpecialCharacter;
        bool isCoinMultiplier = characters[selectedCharacterIndex].character.isCoinMultiplierCharacter;
        bool isUnlocked = characters[selectedCharacterIndex].character.isUnlocked;
        
        string prefix = string.Empty;

        if (isCoinMultiplier)
        {
            prefix = "<sprite name=coin>";
        }
	    else if (isSpecial)
	    {
	        prefix = "<sprite name=star>";
        }

        if (isUnlocked)
		{
			characterLabel.text = "<#FFD600FF><size=+62>" + prefix + characters[selectedCharacterIndex].character.name + prefix + "</size></color>";

            if (isCoinMultiplier)
            {
                characterLabel.text += "\n" + Language.Get("MENU_CHARACTERS_COINMULTIPLIER");
            }
        }
		else
		{
            if (isCoinMultiplier)
            {
                // Locked coin multipliers still show a name, looked up by localizing the character
                // id, with coin sprites on both sides.
                characterLabel.text = "<#FFD600FF><size=+62>" + prefix + "<nobr> </nobr>" + Language.Get(characters[selectedCharacterIndex].character.id) + "<nobr> </nobr>" + prefix + "</size></color>\n" + Language.Get("MENU_CHARACTERS_COINMULTIPLIER");
            }
            else if (isSpecial)
            {
                // Locked special characters hide their name behind question marks between star
                // sprites.
                characterLabel.text = "<#FFD600FF><size=+62>" + prefix + "<nobr> </nobr>?????<nobr> </nobr>" + prefix + "</size></color>\n" + Language.Get("MENU_CHARACTERS_SECRETSUB");
            }
		    else
		    {
                characterLabel.text = "<#FFD600FF><size=+62>" + Language.Get("MENU_CHARACTERS_LOCKED") + "</size></color>\n" + Language.Get("MENU_CHARACTERS_LOCKEDSUB");
            }
        }

        var price = MonetizationManager.Instance.characterCost;
	    if (isCoinMultiplier)
	    {
	        price = MonetizationManager.Instance.coinMultiplierCharacterCost;
	    }
        else if (isSpecial)
	    {
	        price = MonetizationManager.Instance.specialCharacterCost;
        }

	    // nobr keeps the number and diamond sprite on one line, for example "500 ◆" for a cost of
	    // 500.
	    prizeLabel.text = price + "<nobr> </nobr><sprite name=diamond>";
	}
}
