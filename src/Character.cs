using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Medvedya.SpriteDeformerTools;
using DarkTonic.MasterAudio;

/// <summary>
/// Character class.
/// Used to handle all character logic such as deformation, movement and sounds.
/// </summary>
public class Character : MonoBehaviour
{
    public ParticleSystem specialParticle;
    public Transform simulationAnchor;
    public Rigidbody2D simulationPoint;
    
    public Eye leftEye;
    public Eye rightEye;

    public List<Eye> additionalEyes;

    public List<Animator> eyeLids;
    public List<Part> parts;

    public Transform partsRoot;

    public Transform mouth;

    public Vector2 soundPitchRandom = new Vector2(0.9f, 1.1f);

    public SpriteRenderer[] spriteRenderers;

    private Vector3 mouthScale;
    
	public SpriteDeformerAnimation baseSprite;
    
    public MeshRenderer baseSpriteRenderer;
    public List<Transform> baseSpine;
    public Transform[] baseSpineStartPos;
    public Transform eyeAnimation;
    public Animator eyeAnimator;

    public SpringJoint2D simulationJoint;
    
    public Rigidbody2D simulationRigidbody;
    public Transform simulationRoot;
    
    
    public Shader defaultShader;
    public Shader lockedShader;
    public Material unlockedMaterial;
    public Shader specialLockedShader;

    public AudioSource jumpSound;

    private IList<SpritePoint> spritePoints;
    private Vector2 partsOffset;
    private float nextBlink;
    private Vector3 vectOne;
    private int pointOffset;

    private bool locked;

    private Vector3 lastSimulationPos;

    private bool shootingThroughAir;
    
    /// <summary>
    /// Awake and pre-initialization. Reads all members and references for the character.
    /// </summary>
    void Awake()
    {
        vectOne = Vector3.one;
        
        // Detached from the character so the spring-driven point moves in world space instead of
        // following the character's transform every frame.
        simulationRoot.parent = null;
        mouthScale = mouth.localScale;
        partsOffset = partsRoot.position - transform.position;
        leftEye.irisOffset = leftEye.iris.localPosition;
        rightEye.irisOffset = rightEye.iris.localPosition;

        for (int i = 0; i < additionalEyes.Count; i++)
        {
            additionalEyes[i].irisOffset = additionalEyes[i].iris.localPosition;
        }
        
        // UI and UI3D layers get a stiffer spring (8) so the menu preview settles fast; in play
        // the softer value of 3 gives a looser wobble.
        if (gameObject.layer == LayerMask.NameToLayer("UI") || gameObject.layer == LayerMask.NameToLayer("UI3D"))
        {
            simulationJoint.frequency = 8;
        }
        else
        {
            simulationJoint.frequency = 3;
        }

        // The list is held by reference, so the offset2d values written in Update land on the
        // deformer's own points.
        spritePoints = baseSprite.points;

        for (int i = 0; i < parts.Count; i++)
        {
            parts[i].rotationOffset = parts[i].part.localEulerAngles;
        }

        nextBlink = Random.Range(1f, 6f);

        // Compares the last two spine bones to the parts root; if the second-to-last is closer,
        // the parts follow the pair of sprite points two slots lower (pointOffset 2) and the bone
        // one step lower.
        float dist1 = Vector2.Distance(partsRoot.position, baseSpine[baseSpine.Count - 1].position);
        float dist2 = Vector2.Distance(partsRoot.position, baseSpine[baseSpine.Count - 2].position);

        if(dist2 < dist1)
        {
            pointOffset = 2;
        }
        else
        {
            pointOffset = 0;
        }
    }
    
    
    /// <summary>
    /// Initialize the physics root and place it 6 units along the character's up vector.
    /// Initialize the physic's anchor and place it 4 units right above the character's transform.
    /// 
    /// Start the idle eye animation at a random point and move the simulation rigidbody to the root's position.
    /// </summary>
    void Start()
    {
        eyeAnimator.Play("Idle", 0, Random.Range(0f, 1f));

        Vector3 u = transform.up;

        // Set from the up vector alone, with no position added, unlike the anchor on the next
        // line.
        simulationRoot.position = u * 6;
        simulationAnchor.position = transform.position + u * 4f;
        // Puts the rigidbody on the root so the first physics step does not begin with a large
        // spring stretch.
        simulationRigidbody.position = simulationRoot.position;
    }

    /// <summary>
    /// Performs updates to the position of the simulation root and anchor.
    /// </summary>
    void FixedUpdate()
    {
        Vector3 p = transform.position;

        Vector3 u = transform.up;

        simulationRoot.position = u * 6;
        simulationAnchor.position = p + u * 4f;

        if (GameplayManager.Instance.GetState() != GameplayState.playing)
        {
            // Outside of play the point is pushed sideways by a sine at 1.5 rad/s with amplitude
            // 25, plus a constant 25 upward, so the body sways while idle in menus.
            Vector2 force = new Vector2(Mathf.Sin(Time.time * 1.5f) * 25, 25);
            simulationRigidbody.AddForce(force);
        }

        // Stored for Update, which blends from this value toward the current rigidbody position
        // between physics steps.
        lastSimulationPos = simulationRigidbody.position;
    }
    
    /// <summary>
    /// Every frame, update the eyes, spine and body rotations, as well as the parts of the character.
    /// </summary>
    void Update()
    {
        // While flying out of a cannon the pose set by ShootWithCannon stays fixed; no
        // deformation, eye or blink update runs.
        if(shootingThroughAir)
        {
            return;
        }

        // How far the frame lies past the last fixed step, measured in fixed steps; for example
        // 0.01 s past with a 0.02 s step gives 0.5.
        float timeValue = (Time.time - Time.fixedTime) / Time.fixedDeltaTime;
                             
        Vector3 p = transform.position;
        Vector3 u = transform.up;
        
        Vector3 simulationPos = Vector3.Lerp(lastSimulationPos, simulationRigidbody.transform.position, timeValue);

        Quaternion refRot = transform.rotation;
        
        bool playing = GameplayManager.Instance.GetState() == GameplayState.playing;
        
        // Tilt from world up, mapped so 0° gives 0 and 90° or more gives 1. At full tilt the spine
        // straightens, the irises reach 0.65 and the bend offsets fade out.
        float tilt = Vector2.Angle(Vector3.up, u);
        tilt = Mathf.InverseLerp(0, 90, tilt);

		for (int i = 0; i < baseSpine.Count; i++)
		{
            // Every bone gets the same angle: the lean of the simulation point from the character,
            // scaled by 0.3 and clamped to ±6°. A 30° lean gives 9°, clamped to 6°.
            float rot = -Mathf.Atan2(simulationPos.x - p.x, simulationPos.y - p.y) * Mathf.Rad2Deg * 0.3f;
            rot = Mathf.Clamp(rot, -6, 6);
            
            baseSpine[i].localEulerAngles = Vector3.forward * rot;
            baseSpine[i].localRotation = Quaternion.Lerp(baseSpine[i].localRotation, Quaternion.identity, tilt);
		}


        // Points come in left/right pairs per row, so each even index i handles points i and i+1
        // and bone i/2. It needs spritePoints.Count to be even and at least 2 × baseSpine.Count.
        // The first pair (0, 1) is never moved.
        for (int i = 2; i < spritePoints.Count; i++)
        {
            if (i % 2 == 0)
            {
                SpritePoint p1 = spritePoints[i];
                SpritePoint p2 = spritePoints[i + 1];

                Transform spine1 = baseSpine[i / 2];
                Transform spine2 = baseSpineStartPos[i / 2];

                // Horizontal push of 0.6 × the bone's drift from its rest transform, with the sign
                // turned to match the drift direction. Adding it to one side and subtracting it
                // from the other widens or narrows the row.
                float offsetMod = (spine1.position - spine2.position).magnitude * 0.6f;
                if (spine2.position.x - spine1.position.x < 0)
                {
                    offsetMod = -offsetMod;
                }

                Vector3 boneRight = spine1.right;
                Vector3 restRight = spine2.right;

                Vector2 v1 = (boneRight - restRight) * 0.7f + new Vector3(offsetMod, 0);
                Vector2 v2 = (boneRight - restRight) * 0.7f - new Vector3(offsetMod, 0);

                p1.offset2d = -v1;
                p2.offset2d = v2;
            }
        }

        // Must run after the offsets are written and before partsRoot reads them, or the mesh and
        // parts lag a frame behind.
        baseSprite.UpdateMeshOffset();

        // Parts sit at the midpoint of the chosen pair's offsets, plus their rest offset captured
        // in Awake.
        partsRoot.localPosition = (spritePoints[spritePoints.Count - 2 - pointOffset].offset2d + 
            spritePoints[spritePoints.Count - 1 - pointOffset].offset2d) * 0.5f + partsOffset;

        partsRoot.rotation = baseSpine[baseSpine.Count - 1 - pointOffset/2].rotation;
        
        float iris1Scale = Mathf.Lerp(leftEye.irisScale, 0.65f, tilt);
        float iris2Scale = Mathf.Lerp(rightEye.irisScale, 0.65f, tilt);
        
        leftEye.iris.localScale = new Vector3(iris1Scale, iris1Scale, iris1Scale);
        rightEye.iris.localScale = new Vector3(iris2Scale, iris2Scale, iris2Scale);

        for (int i = 0; i < additionalEyes.Count; i++)
        {
            float iris3Scale = Mathf.Lerp(additionalEyes[i].irisScale, 0.65f, tilt);
            additionalEyes[i].iris.localScale = new Vector3(iris3Scale, iris3Scale, iris3Scale);
        }

        rightEye.eye.localScale = Vector3.Lerp(vectOne, new Vector3(1.1f, 0.95f, 1f), tilt);
        leftEye.eye.localScale = Vector3.Lerp(vectOne, new Vector3(1.1f, 0.95f, 1f), tilt);
        // Multiplied by 3, so the mouth reaches full size at one third of the tilt range (about
        // 30°) and stays hidden while upright.
        mouth.localScale = Vector3.Lerp(Vector3.zero, mouthScale, tilt * 3);
       
        for (int i = 0; i < additionalEyes.Count; i++)
        {
            additionalEyes[i].eye.localScale = Vector3.Lerp(vectOne, new Vector3(1.1f, 0.95f, 1f), tilt);
        }

        Vector3 dir = (simulationPos - p);
        dir.z = 0;

        Quaternion refEyeRot = Quaternion.LookRotation(transform.forward, dir);
        // Smooths toward the look direction at 10 × deltaTime per frame, then limits the result to
        // 25° from the body's rotation.
        refEyeRot = Quaternion.Slerp(leftEye.eye.rotation, refEyeRot, Time.deltaTime * 10f);

        refEyeRot = Quaternion.RotateTowards(Quaternion.identity * refRot, refEyeRot, 25f);

        leftEye.eye.rotation = refEyeRot;
        rightEye.eye.rotation = refEyeRot;

        for (int i = 0; i < additionalEyes.Count; i++)
        {
            additionalEyes[i].eye.rotation = refEyeRot;
        }
        
        Vector2 animOffset = eyeAnimation.localPosition;
        Vector2 offset = Vector2.zero;

	    if (playing)
	    {
		    // The pupils only shift with the spring's stretch while playing; the vertical part is
		    // halved and the shift fades out with tilt.
		    offset = (simulationAnchor.position - simulationPos) * 0.3f;
		    offset.y = offset.y * 0.5f;
		    offset = Vector2.Lerp(offset, Vector2.zero, tilt);
	    }

	    Vector2 iris1pos = -(animOffset - leftEye.irisOffset + offset);
		Vector2 iris2pos = -(animOffset - rightEye.irisOffset + offset);

        // A 0.14 radius keeps the iris inside the eye; the lower y limit comes from each eye,
        // while the upper limit of 1 never comes into effect after this clamp.
        iris1pos = Vector3.ClampMagnitude(iris1pos, 0.14f);
        iris2pos = Vector3.ClampMagnitude(iris2pos, 0.14f);

        iris1pos.y = Mathf.Clamp(iris1pos.y, leftEye.irisLowerClamp, 1);
        iris2pos.y = Mathf.Clamp(iris2pos.y, rightEye.irisLowerClamp, 1);

        leftEye.iris.localPosition = iris1pos;
        rightEye.iris.localPosition = iris2pos;

        for (int i = 0; i < additionalEyes.Count; i++)
        {
            Vector2 iris3pos = -(animOffset - additionalEyes[i].irisOffset + offset);

            iris3pos = Vector3.ClampMagnitude(iris3pos, 
                0.14f * additionalEyes[i].eye.localScale.z);

            iris3pos.y = Mathf.Clamp(iris3pos.y, additionalEyes[i].irisLowerClamp, 1);

            additionalEyes[i].iris.localPosition = iris3pos;
        }

        // Aim offsets are in unscaled units; scaling by the x of lossyScale keeps them right on
        // scaled characters.
        float baseScale = transform.lossyScale.x;
        
        for(int i = 0; i < parts.Count; i++)
		{
			Part part = parts[i];
			Quaternion offsetedRotation = Quaternion.Euler(part.rotationOffset);
            Vector3 offsetVect = part.aimOffset;

            offsetVect *= baseScale;

            dir = (simulationPos - part.part.position) - offsetVect;
            dir.z = 0;

			float mod = 1;

			if (part.invertRatio)
			{
				mod = -1;
			}
			
			// aimRatio scales how much horizontal offset turns a part; invertRatio flips which way
			// it turns.
			dir.x *= part.aimRatio * mod;
			
			refEyeRot = Quaternion.LookRotation(part.part.forward, dir) * offsetedRotation;

            Quaternion newRotation = Quaternion.Lerp(part.part.rotation, refEyeRot, Time.deltaTime * part.aimSpeed);
            // Limits parts to 30° from their rest rotation relative to the body.
            newRotation = Quaternion.RotateTowards(offsetedRotation * refRot, newRotation, 30f);

            part.part.rotation = newRotation;
		}

        nextBlink -= Time.deltaTime;

        // Locked characters never blink; the timer keeps counting down and fires on the first
        // frame after unlocking.
        if (nextBlink <= 0f && !locked)
        {
            nextBlink = Random.Range(0.5f, 13f);

            for (int i = 0; i < eyeLids.Count; i++)
            {
                eyeLids[i].SetTrigger("Blink");
            }
            // One blink sound for all the eyelids.
            if (eyeLids.Count > 0 && baseSpriteRenderer.isVisible)
            {
                MasterAudio.PlaySound("sfx_player_blink");
            }
        }
    }

    /// <summary>
    /// Plays the transitioning to and fromm the cannon animation, changing rotation eye direction
    /// according to the input.
    /// </summary>
    /// <param name="paused">Should the physic's point be paused on it's position.</param>
    public void ShootWithCannon(bool paused)
    {
        if (paused)
        {
            rightEye.eye.localScale = new Vector3(1.1f, 1.1f, 1.1f);
            leftEye.eye.localScale = new Vector3(1.1f, 1.1f, 1.1f);
            mouth.localScale = mouthScale;
            // Fixed pose for the cannon: eyes wide and looking up, body stretched on y and z.
            // Update is skipped meanwhile, so nothing overwrites it.
            Vector2 irisPos = new Vector3(0, 0.15f, 0);
            leftEye.iris.localPosition = irisPos;
            rightEye.iris.localPosition = irisPos;
            transform.localScale = new Vector3(1, 1.2f, 1.2f);

            for(int i = 0; i < additionalEyes.Count; i++)
            {
                additionalEyes[i].iris.localPosition = irisPos;
            }
        }
        else
        {
            transform.localScale = new Vector3(1.2f, 1.2f, 1.2f);
        }

        shootingThroughAir = paused;
    }

    /// <summary>
    /// Plays the special landing effect after hitting a platform or wall.
    /// Only used on special characters.
    /// </summary>
    public void Land()
    {
        if(specialParticle)
        {
            specialParticle.Play();
        }
    }

    /// <summary>
    /// Plays the jumping sound, with a pitch picked from the random sound pitch range.
    /// </summary>
    public void Jump()
    {
        bool muted = GameManager.Instance.audioMuted;

        // Only about 45% of jumps play the sound, to avoid repetition.
        if (jumpSound && !muted && UnityEngine.Random.Range(0f, 1f) > 0.55f)
        {
            jumpSound.pitch = UnityEngine.Random.Range(soundPitchRandom.x, soundPitchRandom.y);
            jumpSound.Play();
        }
    }

    /// <summary>
    /// Changes the material of the sprite depending on if the character is locked or not.
    /// </summary>
    /// <param name="specialLocked">Is the character a special, only unlockable via certain ways.</param>
    public void SetToLocked(bool specialLocked)
    {
        locked = true;

        Material m;

        if(specialLocked)
        {
            // A new Material is made on every call, and all renderers share this one instance.
            m = new Material(specialLockedShader);
        }
        else
        {
            m = new Material(lockedShader);
        }

        if(baseSpriteRenderer)
        {
            // Keeps the shared material for SetToUnlocked. Calling this twice in a row would store
            // the locked material instead.
            unlockedMaterial = baseSpriteRenderer.sharedMaterial;
            baseSpriteRenderer.material = m;
        }
        
        for (int i = 0; i < spriteRenderers.Length; i++)
        {
            spriteRenderers[i].material = m;
        }

    }

    /// <summary>
    /// Sets the material back to unlocked after buying the character.
    /// </summary>
    public void SetToUnlocked()
    {
        locked = false;
        if (baseSpriteRenderer)
        {
            // Sprite renderers also get the base renderer's material here, not the one they had
            // before.
            baseSpriteRenderer.material = unlockedMaterial;
        }

        for (int i = 0; i < spriteRenderers.Length; i++)
        {
            spriteRenderers[i].material = unlockedMaterial;
        }
    }
    
    /// <summary>
    /// Sets the order of the layer to 25 up on the main menu (so it can be seen on top of other characters when
    /// selected).
    /// </summary>
    public void SetToSelected()
    {
        if (baseSpriteRenderer)
        {
            // Not idempotent: each call adds 25, so it must be paired with SetToDeselected.
            baseSpriteRenderer.sortingOrder += 25;
        }
        
        for(int i = 0; i < spriteRenderers.Length; i++)
        {
            spriteRenderers[i].sortingOrder += 25;
        }
    }
    
    /// <summary>
    /// Sets the order of the layer back down by 25 on the main menu.
    /// </summary>
    public void SetToDeselected()
    {
        if (baseSpriteRenderer)
        {
            baseSpriteRenderer.sortingOrder -= 25;
        }
        
        for(int i = 0; i < spriteRenderers.Length; i++)
        {
            spriteRenderers[i].sortingOrder -= 25;
        }
    }

    /// <summary>
    /// Switches the character layers to UI, if that's the reference that's used.
    /// </summary>
    /// <param name="layer">The name of the sorting layer to be used.</param>
    public void SetToUILayer(string layer)
    {
        if (baseSpriteRenderer)
        {
            baseSpriteRenderer.sortingLayerName = layer;
        }
        
        for(int i = 0; i < spriteRenderers.Length; i++)
        {
            spriteRenderers[i].sortingLayerName = layer;
        }
    }

    /// <summary>
    /// Restart the simulation of the character, placing the anchor and the simulation point at a position offset
    /// with 4 units by the up vector of the character. Resets all spine rotations to the identity quaternion.
    /// </summary>
    /// <param name="position">Position of the character, where the simulation should consider its new position.</param>
    public void Restart(Vector3 position)
    {
        simulationAnchor.position = position + transform.up * 4f;
        // Puts the point on the anchor so the spring starts at rest after a teleport; otherwise it
        // would snap from the old spot.
        simulationPoint.transform.position = simulationAnchor.position;

        for (int i = 0; i < baseSpine.Count; i++)
        {
            baseSpine[i].localRotation = Quaternion.identity;
        }
        
    }

    /// <summary>
    /// Set the base mesh of the character to be used, using points and edges.
    /// </summary>
    void SetupBaseMesh()
    {
        baseSprite.ClearPoints();
        baseSprite.ClearEdges();
        // Eight points in four rows (v = 0, 0.33, 0.66, 1), with even indices on the left and odd
        // on the right; Update relies on this order.
        baseSprite.AddPoint(new SpritePoint(0, 0), false);
        baseSprite.AddPoint(new SpritePoint(1, 0), false);

        baseSprite.AddPoint(new SpritePoint(0, 0.33f), false);
        baseSprite.AddPoint(new SpritePoint(1, 0.33f), false);

        baseSprite.AddPoint(new SpritePoint(0, 0.66f), false);
        baseSprite.AddPoint(new SpritePoint(1, 0.66f), false);

        baseSprite.AddPoint(new SpritePoint(0, 1), false);
        baseSprite.AddPoint(new SpritePoint(1, 1), false);

        // Two triangles per row band join each row to the next.
        baseSprite.AddEdge(new Edge(baseSprite.points[0], baseSprite.points[1]));
        baseSprite.AddEdge(new Edge(baseSprite.points[1], baseSprite.points[2]));
        baseSprite.AddEdge(new Edge(baseSprite.points[2], baseSprite.points[0]));

        baseSprite.AddEdge(new Edge(baseSprite.points[2], baseSprite.points[3]));
        baseSprite.AddEdge(new Edge(baseSprite.points[3], baseSprite.points[1]));

        baseSprite.AddEdge(new Edge(baseSprite.points[3], baseSprite.points[4]));
        baseSprite.AddEdge(new Edge(baseSprite.points[4], baseSprite.points[2]));

        baseSprite.AddEdge(new Edge(baseSprite.points[4], baseSprite.points[5]));
        baseSprite.AddEdge(new Edge(baseSprite.points[5], baseSprite.points[3]));

        baseSprite.AddEdge(new Edge(baseSprite.points[5], baseSprite.points[6]));
        baseSprite.AddEdge(new Edge(baseSprite.points[6], baseSprite.points[4]));

        baseSprite.AddEdge(new Edge(baseSprite.points[6], baseSprite.points[7]));
        baseSprite.AddEdge(new Edge(baseSprite.points[7], baseSprite.points[5]));
        for(int i = 0; i < baseSprite.points.Count; i++)
        {
            baseSprite.notAnimatedPoints.Add(baseSprite.points[i]);
        }
    }
    
    /// <summary>
    /// Disables the eyelids.
    /// For dev use.
    /// </summary>
    [ContextMenu("Disable Eyelids")]
    public void DisableEyeLids()
    {
        for (int i = 0; i < eyeLids.Count; i++)
        {
            eyeLids[i].gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Enables the eyelids afterwards.
    /// For dev use.
    /// </summary>
    [ContextMenu("Enable Eyelids")]
    public void EnableEyeLids()
    {
        for (int i = 0; i < eyeLids.Count; i++)
        {
            eyeLids[i].gameObject.SetActive(true);
        }
    }

    /// <summary>
    /// Setups the simulation.
    /// For dev use.
    /// </summary>
    [ContextMenu("Setup Simulation")]
    public void SetupSimulation()
    {
        simulationPoint.drag = 15;
        simulationPoint.angularDrag = 3;

        simulationPoint.GetComponent<SpringJoint2D>().distance = 0.2f;
        simulationPoint.GetComponent<SpringJoint2D>().dampingRatio = 1;
        simulationPoint.GetComponent<SpringJoint2D>().frequency = 2.5f;
    }
    
    /// <summary>
    /// Sets up the character.
    /// For dev use.
    /// </summary>
    [ContextMenu("Setup Character")]
    public void SetupCharacter()
    {
        spriteRenderers = GetComponentsInChildren<SpriteRenderer>();
    }

    /// <summary>
    /// Sets up the spine of the character and its base mesh offsets.
    /// For dev use.
    /// </summary>
    [ContextMenu("Setup Character Spine")]
    public void SetupCharacterSpine()
    {
        float dist = Vector2.Distance(baseSprite.SpritePositionToGlobal(Vector2.zero),
            baseSprite.SpritePositionToGlobal(new Vector2(0, 1)));

        // Three equal gaps between the four point rows; each bone after the first is spaced one
        // gap above its parent.
        dist /= 3f;

        baseSpineStartPos = new Transform[baseSpine.Count];

        Transform parent = baseSpine[0].parent;

        for (int i = 0; i < baseSpine.Count; i++)
        {
            if (i > 0)
            {
                Vector3 pos = baseSpine[i].localPosition;
                pos.y = dist;
                baseSpine[i].localPosition = pos;
            }

            // Rest transforms chained in the same hierarchy as the bones. Update measures bone
            // drift against them, and indexes them in parallel with baseSpine.
            GameObject spine = new GameObject();
            spine.transform.SetParent(parent);

            spine.transform.position = baseSpine[i].position;

            spine.name = "SpineDefault_" +i;

            baseSpineStartPos[i] = spine.transform;

            parent = spine.transform;
        }

        SetupBaseMesh();

        Bounds b = baseSprite.bounds;

        // Grows the bounds to include every point so the mesh is not culled while deformed.
        foreach(SpritePoint p in baseSprite.points)
        {
            b.Encapsulate(baseSprite.SpritePositionToLocal(p.spritePosition));
        }

        baseSprite.bounds = b;

        baseSprite.UpdateMeshImmediate();
    }
    
    /// <summary>
    /// On destroy method. Destroys the unparented physic root.
    /// </summary>
	void OnDestroy()
	{
		// Runs only in play mode; the anchor's parent is the detached hierarchy, which would
		// otherwise outlive the character.
		if (Application.isPlaying)
		{
			if(simulationAnchor)
			    Destroy(simulationAnchor.parent.gameObject);
		}
	}

    /// <summary>
    /// Eye serializable class.
    /// Used on a list from the Character class to assign a character's all eye references.
    /// </summary>
    [System.Serializable]
    public class Eye
    {
        public Transform eye;
        public Transform iris;

        /// <summary>
        /// Rest iris position, read in Awake; the tracking offsets are applied relative to it.
        /// </summary>
        [HideInInspector] public Vector2 irisOffset;

        [Range(0.3f, 0.65f)]
        public float irisScale = 0.5f;
        public float irisLowerClamp = -1;
    }

    /// <summary>
    /// Part serializable class.
    /// Used on a list from the Character class to assign a character's additional parts transforms references.
    /// </summary>
    [System.Serializable]
    public class Part
    {
		public Transform part;

		[Range(1, 10)]
		public float aimSpeed = 4;

		[Range(0, 10)]
		public float aimRatio = 0.5f;

		public Vector2 aimOffset;

		public bool invertRatio;

		/// <summary>
		/// Captured in Awake from the part's local euler angles, and used as its rest orientation.
		/// </summary>
		[HideInInspector] public Vector3 rotationOffset;
    }
}
