/*
 * Runs the egg hatching screen. Setup picks a character for the selected egg, starts loading its
 * model through ResourceManager, and instantiates the egg and the nest, pointing all of the egg's
 * animation events at this menu. A tap, or Escape while no popup is shown, triggers the egg's
 * Hatch animation. HatchEgg records the hatch, unlocks a new character, writes the title and
 * decides whether to offer another egg. Once hatched, Escape leaves for the main screen. OnDisable
 * destroys the egg and the nest and hands the character model back to ResourceManager.
 */
using UnityEngine;
using TMPro;
using DarkTonic.MasterAudio;

public class Menu_HatchEgg : Menu
{
    /// <summary>
    /// Holds the chosen character's data, whether it was owned before this hatch, and its loaded
    /// model.
    /// </summary>
    public class UnlockedCharacter
    {
        public GameManager.Character characterInfo;
        public bool alreadyUnlocked;
        public GameObject character;
    }

    public TextMeshProUGUI titleLabel;

    public Transform nestRoot;
    public Transform eggRoot;
    public Transform characterRoot;

    public Animator glowAnimator;

    public GameObject buyEggButton;
    public ParticleSystem hatchGlowParticle;

    private ResourceManager.ResourceObject loadedCharacter;

	private MonetizationManager.EggSlot egg;

    private Animator hatchMenuAnimator;

	private GameObject nestInstance;
	private Animator eggInstance;
	private GameObject characterInstance;

    /// <summary>
    /// Created once in Initialize and refilled on every Setup.
    /// </summary>
    private UnlockedCharacter unlockedCharacter;

	private bool hatched;

    public override void Initialize()
    {
        base.Initialize();

        hatchMenuAnimator = GetComponent<Animator>();

        unlockedCharacter = new UnlockedCharacter();
        unlockedCharacter.characterInfo = new GameManager.Character();
    }

    public override void Setup()
    {
        base.Setup();

        hatched = false;

        egg = MonetizationManager.Instance.GetSelectedEgg();

        //Get Random character
        if(egg.eggType == MonetizationManager.EggType.golden)
        {
            unlockedCharacter.characterInfo = GameManager.Instance.GetRandomNewCharacter();
        }
        else
        {
            unlockedCharacter.characterInfo = GameManager.Instance.GetRandomCharacter();
        }

        // The model arrives through CharacterLoaded rather than as a return value, so
        // unlockedCharacter.character is only set once that callback runs.
        ResourceManager.Instance.GetResource("Characters/" + unlockedCharacter.characterInfo.asset, characterRoot, 550f, new Vector3(0, -60f, 0), false, CharacterLoaded);

        // Captured before HatchEgg calls UnlockCharacter, so the title, sound and particles still
        // reflect the state from before this hatch.
        if (!unlockedCharacter.characterInfo.isUnlocked)
        {
            unlockedCharacter.alreadyUnlocked = false;
        }
        else
        {
            unlockedCharacter.alreadyUnlocked = true;
        }

        //Instantiate Egg
        string skinName = "Regular";
        if(egg.eggType == MonetizationManager.EggType.golden)
        {
            skinName = "Gold";
        }

        eggInstance = Instantiate(Resources.Load("Gifts/HatchableEgg_" + skinName, typeof(Animator))) as Animator;
        eggInstance.transform.SetParent(eggRoot);
        eggInstance.transform.localPosition = Vector3.zero;
        eggInstance.transform.localScale = Vector3.one;
        eggInstance.transform.localRotation = Quaternion.identity;

        AnimationEvent animEvent = eggInstance.GetComponent<AnimationEvent>();
        // Every event function on the egg is retargeted to this menu's GameObject, not just the
        // first.
        for(int i=0;i<animEvent.functions.Count;i++)
        {
            animEvent.functions[i].functionGameObject = gameObject;
        }

        //Instantiate Nest
        nestInstance = Instantiate(Resources.Load("Gifts/Nest", typeof(GameObject))) as GameObject;
        nestInstance.transform.SetParent(nestRoot);
        nestInstance.transform.localPosition = Vector3.zero;
        nestInstance.transform.localScale = Vector3.one;

        SpriteRenderer[] renderers = nestInstance.GetComponentsInChildren<SpriteRenderer>();
        // Moved to the UI sorting layer so the nest draws with the menu.
        for(int i=0;i<renderers.Length;i++)
        {
            renderers[i].sortingLayerName = "UI";
        }

    }

    public override void Tick()
    {
        base.Tick();

        if (Input.GetMouseButtonDown(0) || (Input.GetKeyDown(KeyCode.Escape) && !UIManager.Instance.IsAnyPopupActive()))
        {
            // Each press before the hatch plays the crack sound and sets the Hatch trigger again.
            if(!hatched)
            {
                MasterAudio.PlaySound("sfx_hatchegg_crack");

                eggInstance.SetTrigger("Hatch");
            }

        }

        // hatched is only set when HatchEgg runs, so the press that starts the hatch does not also
        // leave the screen.
        if (hatched && Input.GetKeyDown(KeyCode.Escape) && !UIManager.Instance.IsAnyPopupActive())
        {
            OnClickBack();
        }
    }

    public void CharacterLoaded(ResourceManager.ResourceObject character)
    {
        unlockedCharacter.character = character.resource;
        loadedCharacter = character;

        unlockedCharacter.character.SetLayerRecursively("UI");

        Character c = unlockedCharacter.character.GetComponent<Character>();
        c.SetToUILayer("UI");
        c.SetToSelected();
    }

	public void HatchEgg()
	{
        hatched = true;

        MissionManager.Instance.CheckMission(0, 0, 1);
        GameServiceManager.Instance.IncreaseProgress(GameServiceManager.AchievementType.HatchEggs, 1);

		MonetizationManager.Instance.HatchEgg(egg);
        if(!unlockedCharacter.characterInfo.isUnlocked)
        {
            GameManager.Instance.UnlockCharacter(unlockedCharacter.characterInfo.id, false);
        }

        // The character id, upper-cased, is used as the localization key for its name.
        titleLabel.text = "<#FFD600FF><size=+62>" + Language.Get(unlockedCharacter.characterInfo.id.ToUpper()) + "</size></color>\n";
        if(!unlockedCharacter.alreadyUnlocked)
        {
            glowAnimator.SetBool("Active", true);

            // The total is one less than the character list length; for example 5 unlocked of 13
            // entries shows 5/12.
            string progress = GameManager.Instance.GetCharactersUnlockedCount() + "/" + (GameManager.Instance.characters.Count - 1);
            titleLabel.text += Language.Get("MENU_HATCHEGG_NEWCHARACTER").Replace("<AMOUNT>", progress);

            MasterAudio.PlaySound("sfx_hatchegg_open_newcharacter");
        }
        else
        {
            titleLabel.text += Language.Get("MENU_HATCHEGG_TRYAGAIN");
            MasterAudio.PlaySound("sfx_hatchegg_open_oldcharacter");
        }

        hatchMenuAnimator.SetBool("Hatched", true);

        int eggsActive = MonetizationManager.Instance.GetEggsActive(true);
        // Another egg is offered only when more characters remain to unlock than eggs are active
        // and the player has hatched more than one egg; for example 4 left and 2 active passes the
        // first test.
        bool buyActive = GameManager.Instance.CharactersLeftToUnlock(false) - eggsActive > 0 && MonetizationManager.Instance.GetEggsHatched() > 1;

        buyEggButton.SetActive(buyActive);
    }

	public void SpawnParticles()
	{
        // Confetti and glow are shown only for a character that was new before this hatch.
        if(!unlockedCharacter.alreadyUnlocked)
		{
            PoolObject particle = PoolManager.Instance.ActivateFromPool(PoolManager.ItemType.Effect, "Particle_Confetti_Delayed", null, new Vector3(0, 2.5f, 0));
            MasterAudio.PlaySound("sfx_confetti");
            particle.transform.localScale = Vector3.one;

            hatchGlowParticle.Play();
		}
	}

	public void OnClickPlay()
	{
        GameManager.Instance.SelectCharacter(unlockedCharacter.characterInfo.id, false);

        UIManager.Instance.PushOut();
        UIManager.Instance.PushIn("MENU_PLAYSCREEN");

        // Selects the hatched character and restarts gameplay directly from the play screen.
        GameplayManager.Instance.SetState(GameplayState.restart);
	}

	public void OnClickShare()
	{
		GameManager.Instance.ShareCharacter(unlockedCharacter.characterInfo.id);
	}

    public void OnClickBack()
    {
        PushOut();
        UIManager.Instance.PushIn("MENU_MAINSCREEN");
    }

    public void OnClickBuyEgg()
    {
        PushOut();
        UIManager.Instance.PopIn("POPUP_BUYEGG", false);
    }

    void OnDisable()
    {
        Destroy(nestInstance);

        if (eggInstance)
        {
            Destroy(eggInstance.gameObject);
        }

        // Returns the loaded model to ResourceManager and then drops the reference, so the next
        // Setup loads its own.
        if(unlockedCharacter != null)
        {
            ResourceManager.Instance.ResetResource(loadedCharacter, false);
        }

        loadedCharacter = null;

    }
}
