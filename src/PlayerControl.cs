/*
 * Drives a player character each frame from named input axes and buttons. It moves the character
 * through a CharacterController along a snapped camera basis or its parent's axes, integrates its
 * own vertical speed, and starts coroutines for jumping, ground and air attacks, blocking and
 * rage-gated special moves. Each coroutine raises the permission counters it conflicts with and
 * lowers them when it finishes, so overlapping actions nest. Incoming hits arrive through Hit and
 * Block, which pick reaction clips, flash the body or the shield, and set a decaying pushback that
 * Update adds to every Move. The remaining methods spawn effects, toggle slow motion, propel the
 * character, ignite the sword and raise a timed shield.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class PlayerControl : MonoBehaviour {
	/// <summary>
	/// Inspector settings for one special move. name is the clip that is played, followUp an
	/// optional second clip, idealDistance the range the character closes to before playing (0
	/// skips the approach), and triggerFrom the rage level it needs.
	/// </summary>
	[System.Serializable]
	public class SpecialMove {
		public string name;
		public string followUp;
		public float idealDistance;
		public bool fadeToEffect;
		public bool fadeAfterEffect;
		
		/// <summary>
		/// followUpDuration is a minimum play time: the follow-up loop keeps running until the clip
		/// has finished and this timer has run out.
		/// </summary>
		public float followUpDuration = 1f;
		public float damage = 90f;
		/// <summary>
		/// Compared with character.stats.ragePercentage. Update offers only the unlocked moves that
		/// share the highest triggerFrom.
		/// </summary>
		public float triggerFrom = 0.5f;
		
		/// <summary>
		/// When set, the character turns toward the target over 0.1 * (1 - dot) seconds: 0 s if it
		/// already faces the target, 0.2 s if it faces away.
		/// </summary>
		public bool rotateToTarget = true;
		/// <summary>
		/// Controls both DoAttack at the start of the move and StopAttack at its end, so the two
		/// calls stay paired.
		/// </summary>
		public bool doWeaponDamage = true;
	}
	/// <summary>
	/// If no entry is unlocked by the current rage, pressing special does nothing and rage is kept.
	/// </summary>
	public List<SpecialMove> specialMoves = new List<SpecialMove>();
	/// <summary>
	/// Local offset for the forwardMovePrefab spawned while propelling. It is turned into world
	/// space by the character's rotation.
	/// </summary>
	public Vector3 boostOffset = new Vector3(0f, 1f, 0.5f);
	public Character character;
	public string[] blockingHitAnims = new string[]{"defend gethit"};
	public string[] hitAnims = new string[]{"gethit1", "gethit2"};
	public string[] igniteSword = new string[]{"SwordFireStart", "SwordFireStart2"};
	/// <summary>
	/// Pushback displacement added unscaled to each controller.Move while applyForce is set. Update
	/// shrinks it every frame.
	/// </summary>
	protected Vector3 forceVector = Vector3.zero;
	public string horizontalAxis = "Horizontal", verticalAxis = "Vertical", jumpKey = "Jump", blockKey = "Block", attackKey = "Attack", attackSpecial = "Special";
	public string landAnimation = "jump_prepare";
	public string jumpAttack = "jumpslash", crashAttack = "groundpunch", preJumpAnimation = "jump_prepare";
	public string baseAttackAnimation = "attack1", baseAttackToIdle = "attack1toIdle";
	public string followUpAttackAnimation = "attack2", followUpAttackToIdle = "attack2toIdle";
	public string idleAnimation = "idle";
	public string blockAnimation = "block";
	public string stompSound = "powerdroponfloor";
	public string propelSound = "special_babydoll_fly";
	public GameObject customEffectPrefabA, customEffectPrefabB, customEffectPrefabC;
	public GameObject throwPrefab;
	public GameObject postPropelPrefab;
	public GameObject shockWavePrefab;
	public GameObject jumpAttackPrefab;
	public GameObject forwardMovePrefab;
	public GameObject shieldPrefab;
	public GameObject followUpPrefab;
	public GameObject breathEffect;
	public string fireCrackle = "firecrackle";
	public List<GameObject> weapons = new List<GameObject>();
	public string propelCollisionSound = "propelhitimpact";
	public Transform customEffectPositionA, customEffectPositionB, customEffectPositionC;
	public Transform shockWaveSpawn;
	public Transform cameraBone;
	public Transform targetBone;
	public Transform weaponTip;
	public Transform burstFollow;
	public Transform postPropelPosition;
	private float subtractShieldTime = 0f;
	/// <summary>
	/// With the defaults at 60 fps, each frame the pushback keeps 1 - 6/60 = 0.9 of its size. 0.1
	/// falls below the 0.01 cutoff after 22 frames.
	/// </summary>
	public float backForceImpulse = 0.1f, backForceFalloff = 6f, takeHitPlayUntilNormalizedTime = 0.15f, preJumpFadeOutNormalizedTime = 0.35f;
	public float landAnimationEndTime = 0.08f, landAnimationFinalFadeout = 0.2f;
	/// <summary>
	/// The vertical speed gains Physics.gravity.y * gravityFraction per second. With g = -9.81 that
	/// is about -0.49, so a jumpSpeed of 0.7 peaks after about 1.43 s at about 0.5 units high.
	/// </summary>
	public float moveSpeed = 16f, jumpSpeed = 0.7f, gravityFraction = 0.05f;
	public float propelForce = 5f;
	public float prepareAttackEndTime = 0.4f;
	public float normalAttackDamage = 25f, crashAttackDamage = 40f, jumpAttackDamage = 40f;
	/// <summary>
	/// CrashAttackMove waits until upwardSpeed falls to this value. With the defaults (jumpSpeed
	/// 0.7) the wait ends at once.
	/// </summary>
	public float jumpAttackSpeedLimit = 2f;
	public float flameAttackDuration = 9f;
	/// <summary>
	/// Full-strength shield time. Each shield flash shortens it by shieldHitPenalty.
	/// </summary>
	public float immunityTime = 10f;
	/// <summary>
	/// Radius for breaking Destructable objects after a crash landing. Enemy damage in SpawnPrefab
	/// uses a fixed 5-unit radius instead.
	/// </summary>
	public float crashAttackRadius = 10f;
	/// <summary>
	/// BurstImpl sets this to 3. Any value above 2 makes AttackImpl score hits as specialMelee
	/// instead of melee.
	/// </summary>
	private float damageMultiplier = 1f;
	public float shieldFlashTime = 0.2f;
	public float extensionSize = 5f;
	public float shieldHitPenalty = 0.5f;
	public bool autoBlock = true;
	public LayerMask dustMask;
	public bool doBabyDollStuffOnPropel = true;
	/// <summary>
	/// Nesting counter: setting immune to true adds one, setting it to false removes one, and the
	/// count never goes below zero. immune reads true while any holder remains.
	/// </summary>
	protected int _immune = 0;
	public bool immune {
		get {
			return (_immune != 0);
		}
		set {
			_immune = Mathf.Max(0, _immune + (value ? 1 : -1));
		}
	}
	
	/// <summary>
	/// Blocker counters: 0 means allowed. Setting a flag false adds a blocker and setting it true
	/// removes one, with a floor of zero. If BlockImpl and TakeHitImpl both lock movement, the
	/// count is 2, and movement returns only after both release it. Every false therefore needs a
	/// matching true.
	/// </summary>
	protected int _allowMovement = 0, _allowJump = 0, _allowPushback = 0, _allowRotate = 0, _allowAttack = 0, _allowBlock = 0;
	public bool allowMovement {
		get {
			return _allowMovement == 0;
		}
		set {
			_allowMovement = Mathf.Max(0, _allowMovement + (value ? -1 : 1));
		}
	}
	public bool allowJump {
		get {
			return _allowJump == 0;
		}
		set {
			_allowJump = Mathf.Max(0, _allowJump + (value ? -1 : 1));
		}
	}
	public bool allowPushback {
		get {
			return _allowPushback == 0;
		}
		set {
			_allowPushback = Mathf.Max(0, _allowPushback + (value ? -1 : 1));
		}
	}
	public bool allowRotate {
		get {
			return _allowRotate == 0;
		}
		set {
			_allowRotate = Mathf.Max(0, _allowRotate + (value ? -1 : 1));
		}
	}
	public bool allowAttack {
		get {
			return _allowAttack == 0;
		}
		set {
			_allowAttack = Mathf.Max(0, _allowAttack + (value ? -1 : 1));
		}
	}
	public bool allowBlock {
		get {
			return _allowBlock == 0;
		}
		set {
			_allowBlock = Mathf.Max(0, _allowBlock + (value ? -1 : 1));
		}
	}
	/// <summary>
	/// Write-only. It adds or removes one blocker on all six counters at once.
	/// </summary>
	public bool allowControl {
		set {
			allowBlock = value;
			allowAttack = value;
			allowRotate = value;
			allowPushback = value;
			allowMovement = value;
			allowJump = value;
		}
	}
	
	/// <summary>
	/// The shield colour is shieldBase plus the current flash colour. Components can sum above 1.
	/// </summary>
	public Color shieldBase = new Color(1f, 0.25f, 0.83f, 0.21f);
	public Color shieldFlashAdd = new Color(0.5f, 0.3f, 0.3f, 0.2f);
	
	/// <summary>
	/// Copied into groundedLeniency on every frame that starts grounded.
	/// </summary>
	public int groundedLeniencyFrames = 4;

	private CharacterController controller;
	/// <summary>
	/// Time scale saved by StartSlowDown and restored by StopSlowDown. Calling StartSlowDown twice
	/// in a row saves 0.3, which StopSlowDown then restores.
	/// </summary>
	private float pace;
	[HideInInspector]
	public Transform specialMoveTarget = null;
	private CharacterStats stats;
	private Transform cam;
	private Transform cachedTransform;
	/// <summary>
	/// Movement basis. ResetCameraAxis builds it from the camera's flattened axes passed through
	/// Utils.FindClosestWorldAxis. CheckParent replaces it with the parent's flattened axes every
	/// frame while the character is parented.
	/// </summary>
	private Vector3 cameraForward;
	private Vector3 cameraRight;
	private Renderer shieldRenderer;
	private Color baseShieldColor, addShieldColor;
	
	/// <summary>
	/// takingHit stops hit reactions from overlapping. doingPreJump holds back ground attacks and
	/// new jumps during the jump wind-up.
	/// </summary>
	protected bool doingPreJump = false, applyForce = false, takingHit = false, attacking = false;
	protected bool propel = false;
	/// <summary>
	/// Vertical speed integrated by Update and zeroed whenever a Move ends grounded.
	/// </summary>
	protected float upwardSpeed;
	public ParticleEmitter swordFlameEmitter;
	/// <summary>
	/// Interrupt flags that running coroutines poll once per frame. interruptSpecial is shared by
	/// PropelImpl and the follow-up loop of SpecialMoveImpl.
	/// </summary>
	protected bool interruptBurst = false;
	protected bool interruptSpecial = false;
	protected bool followUpRunning = false;
	/// <summary>
	/// Bone and sword rotation saved by SwordToHandBone, which SwordToSwordBone puts back.
	/// </summary>
	private Transform restore;
	private Transform previousParent = null;
	
	private Quaternion rq;
	
	public SkinnedCloth cloth;
	private CharacterInformation info;
	/// <summary>
	/// Original cloth world scales, saved in Start and restored whenever the character has no
	/// parent.
	/// </summary>
	private float clothWorldVelocity, clothWorldAcceleration;
	
	public FollowBone swordFollowBone;
	
	/// <summary>
	/// previousParent starts as null, so a character that begins under a parent goes through
	/// CheckParent's change branch right away.
	/// </summary>
	private void Start() {
		previousParent = null;
		info = GetComponent<CharacterInformation>();
		controller = GetComponent<CharacterController>();
		cam = Camera.main.transform;
		character = GetComponent<Character>();
		cachedTransform = transform;
		if (cloth) {
			clothWorldVelocity = cloth.worldVelocityScale;
			clothWorldAcceleration = cloth.worldAccelerationScale;
		}
		ResetCameraAxis();
		CheckParent();
	}
	
	/// <summary>
	/// The y component is removed before snapping, so camera pitch does not tilt the movement
	/// directions.
	/// </summary>
	public void ResetCameraAxis() {
		cameraForward = Utils.FindClosestWorldAxis(Utils.FlattenY(cam.forward));
		cameraRight = Utils.FindClosestWorldAxis(Utils.FlattenY(cam.right));
	}
	
	protected int groundedLeniency = 0;
	/// <summary>
	/// Kept on Character so that other components read the same grounded state.
	/// </summary>
	private bool grounded {
		get {
			return character.grounded;
		}
		set {
			character.grounded = value;
		}
	}
	
	/// <summary>
	/// Called on every Update.
	/// </summary>
	public void CheckParent() {
		// While parented, the input basis follows the parent each frame. After the parent is
		// removed, the last parent axes stay in use until ResetCameraAxis runs.
		if (cachedTransform.parent) {
			cameraForward = Utils.FlattenY(cachedTransform.parent.forward);
			cameraRight = Utils.FlattenY(cachedTransform.parent.right);
		}
		
		// Runs only when the parent changes. The attack state is re-initialised, flame particles
		// are simulated in world space only when unparented, and the cloth stops reacting to world
		// motion while parented.
		if (cachedTransform.parent != previousParent) {
			previousParent = cachedTransform.parent;
			GetComponent<CharacterAttackState>().OnEnable();
			if (swordFlameEmitter) {
				swordFlameEmitter.useWorldSpace = (previousParent == null);
			}
			if (cloth) {
				if (previousParent == null) {
					cloth.worldVelocityScale = clothWorldVelocity;
					cloth.worldAccelerationScale = clothWorldAcceleration;
				} else {
					cloth.worldVelocityScale = 0f;
					cloth.worldAccelerationScale = 0f;
				}
			}
		}
	}
	
	/// <summary>
	/// The instance is placed under this object's parent, if there is one, so that it shares the
	/// character's moving frame.
	/// </summary>
	private GameObject Spawn(GameObject prefab, Vector3 pos, Quaternion q) {
		GameObject inst = (GameObject)Instantiate(prefab, pos, q);
		if (transform.parent) {
			inst.transform.parent = transform.parent;
		}
		return inst;
	}
	
	private void PlayCustomEffectA() {
		Spawn(customEffectPrefabA, customEffectPositionA.position, cachedTransform.rotation);
	}
	
	private void PlayCustomEffectB() {
		Spawn(customEffectPrefabB, customEffectPositionB.position, cachedTransform.rotation);
	}
	
	private GameObject customC;
	/// <summary>
	/// The reference is kept so that StopCustomEffectC can find the effect. StopCustomEffectC needs
	/// this method to have run first, because customC is null until then.
	/// </summary>
	private void PlayCustomEffectC() {
		customC = Spawn(customEffectPrefabC, customEffectPositionC.position, cachedTransform.rotation);
		customC.transform.parent = targetBone;
	}
	
	/// <summary>
	/// Detaches the effect and stops its emission, leaving the particles already emitted where they
	/// are.
	/// </summary>
	private void StopCustomEffectC() {
		customC.transform.parent = null;
		customC.GetComponentInChildren<ParticleEmitter>().emit = false;
	}
	
	private void Update() {
		// At time scale 0, deltaTime is 0 and the falloff below cannot shrink the force. Zeroing
		// it lets the next check clear applyForce.
		if (Time.timeScale == 0f) {
			forceVector = Vector3.zero;
		}
		float ax = Input.GetAxis(horizontalAxis), ay = Input.GetAxis(verticalAxis);

		Vector2 input = new Vector2(ax, ay);
		// Caps the input length at 1, so a full diagonal (1, 1) becomes about (0.707, 0.707) and
		// is no faster than a straight move.
		input = Utils.ClampVector(input, 1f);
		// Converts the input to a distance for this frame.
		input *= moveSpeed * Time.deltaTime * info.speedFactor;
		
		CheckParent();
		
		// grounded still holds the result of the previous frame's Move at this point.
		if (grounded && allowJump && !doingPreJump && Input.GetButtonDown(jumpKey)) {
			StartCoroutine(JumpImpl());
		}
		
		// Gravity is added before the Move, so even a grounded character pushes slightly down each
		// frame, which keeps CollidedBelow set.
		upwardSpeed += Physics.gravity.y * Time.deltaTime * gravityFraction;
		
		Vector3 v = cameraForward * input.y + cameraRight * input.x;
		Vector3 moveMent = allowMovement ? v : Vector3.zero;
		Vector3 yMovement = Vector3.up * upwardSpeed * Time.deltaTime;
		// A single Move carries the horizontal input, the vertical speed and any pushback. Its
		// collision flags decide grounded below.
		CollisionFlags flags = controller.Move(moveMent + yMovement + (applyForce ? forceVector : Vector3.zero));
		
		// The leniency count is refreshed from the previous frame's grounded state before that
		// state is recomputed.
		if (grounded) {
			groundedLeniency = groundedLeniencyFrames;
		}
		
		grounded = (flags & CollisionFlags.CollidedBelow) != 0;
		
		if (allowAttack) {
			if (grounded && !doingPreJump) {
				if (Input.GetButtonUp(attackKey)) {
					StartCoroutine("AttackImpl");
				} else if (Input.GetButtonUp(attackSpecial)) {
					// Keeps only the unlocked moves with the highest triggerFrom. At rage 0.8 with
					// moves at 0.5, 0.7, 0.7 and 0.9, the 0.9 move is skipped, 0.5 is added and
					// then cleared by the first 0.7, and one of the two 0.7 moves is picked at
					// random.
					List<SpecialMove> candidates = new List<SpecialMove>();
					foreach (var s in specialMoves) {
						if (character.stats.ragePercentage >= s.triggerFrom) {
							if (candidates.Count > 0 && candidates[0].triggerFrom < s.triggerFrom) {
								candidates.Clear();
							}
							if (candidates.Count <= 0 || candidates[0].triggerFrom <= s.triggerFrom) {
								candidates.Add(s);
							}
						}
					}
					// Rage is spent only when a move is actually started.
					if (candidates.Count > 0) {
						character.stats.rage = 0;
						StartCoroutine("SpecialMoveImpl", Utils.PickRandom(candidates));
					}
				}
			}
			// In the air, attack starts a jump attack, and block starts a crash attack only while
			// the character is still rising. Both coroutines lock allowAttack, so neither can be
			// retriggered until the character lands.
			if (!grounded) {
				if (Input.GetButtonDown(attackKey)) {
					StartCoroutine(JumpAttackMove());
				} else if (Input.GetButtonDown(blockKey) && upwardSpeed > 0) {
					StartCoroutine(CrashAttackMove());
				}
			}
		}
		
		// BlockImpl runs up to its first yield inside this call and sets allowBlock false there.
		// Holding the button therefore starts only one block.
		if (allowBlock && Input.GetButton(blockKey)) {
			StartCoroutine(BlockImpl());
		}
		
		// Zeroed after the Move so that gravity does not build up while standing.
		if (grounded) {
			upwardSpeed = 0;
		}
		
		// Turns toward the input direction at a rate of 13 * deltaTime. The turn happens even
		// while allowMovement blocks translation.
		if (Mathf.Max(Mathf.Abs(ay), Mathf.Abs(ax)) > 0 && allowRotate) {
			cachedTransform.forward = Vector3.Slerp(cachedTransform.forward, v, Time.deltaTime * 13f);
		}
		if (applyForce) {
			float mag = forceVector.magnitude;
			if (mag < 0.01f) {
				forceVector = Vector3.zero;
				applyForce = false;
			} else {
				forceVector.Normalize();
				// Keeps the direction and shrinks the size by backForceFalloff * deltaTime of
				// itself.
				mag -= mag * backForceFalloff * Time.deltaTime;
				forceVector *= mag;
			}
		}
	}
	
	/// <summary>
	/// Locks every action except pushback, so hits taken while blocking can still push the
	/// character.
	/// </summary>
	private IEnumerator BlockImpl() {
		character.attackState.state = CharacterAttackState.AttackState.blocking;
		allowAttack = false;
		allowMovement = false;
		allowRotate = false;
		allowJump = false;
		allowBlock = false;
		character.animation.CrossFade(blockAnimation, character.properties.GetFadeInTime(blockAnimation));
		// The block lasts as long as the button is held. The state returns to idle only after the
		// button is released.
		while (Input.GetButton(blockKey)) {
			yield return null;
		}
		character.animation.Blend(blockAnimation, 0f, character.properties.GetFadeInTime(blockAnimation));
		character.attackState.state = CharacterAttackState.AttackState.idle;
		allowBlock = true;
		allowAttack = true;
		allowJump = true;
		allowRotate = true;
		allowMovement = true;
	}
	
	public void SpawnShockWave() {
		SpawnShockWave(shockWaveSpawn);
	}
	
	public void SpawnJumpPrefab() {
		SpawnPrefab(shockWaveSpawn, jumpAttackPrefab);
	}
	
	public void SpawnShockWave(Transform pos) {
		SpawnPrefab(pos, shockWavePrefab);
	}
	
	/// <summary>
	/// Shared by SpawnJumpPrefab and SpawnShockWave. It plays the stomp sound, spawns the prefab,
	/// then damages nearby enemies.
	/// </summary>
	private void SpawnPrefab(Transform pos, GameObject prefab) {
		Vector3 position = pos.position;
		RaycastHit hitInfo;
		// Casts from 1 unit above the spawn point straight down for 100 units against dustMask. On
		// a hit, the effect is placed on the ground.
		if (Physics.Raycast(position + Vector3.up, -Vector3.up, out hitInfo, 100f, dustMask.value)) {
			position = hitInfo.point;
		}
		ManagedClip clip = ManagedAudio.GetClip(stompSound);
		clip.PlayOnce(position + Vector3.up * 0.06f);
		Spawn(prefab, position + Vector3.up * 0.06f, Quaternion.identity);
		// loop through all enemy-tagged GameObjects and do damage
		GameObject[] enemies = GameObject.FindGameObjectsWithTag("Enemy");
		// The 25 is a squared distance: enemies within 5 units of the character, not of the spawn
		// point, take crash damage. Enemies without a CharacterAttackState are skipped.
		foreach (GameObject go in enemies) {
			if ((go.transform.position - cachedTransform.position).sqrMagnitude <= 25f) {
				CharacterAttackState state = go.GetComponent<CharacterAttackState>();
				if (state) {
					state.GetBodyCollider().DoHarm(new CharacterAttackState.AttackType(crashAttackDamage * info.attackFactor, Scoring.MoveType.crash));
				}
			}
		}
	}
	
	/// <summary>
	/// Makes every wait loop in AttackImpl end and play a hit reaction.
	/// </summary>
	private void HitWall() {
		interruptAttackImpl = true;
	}
	
	/// <summary>
	/// Subtracts only the parent's position, not its rotation.
	/// </summary>
	public Vector3 targetBonePosition {
		get {
			if (cachedTransform.parent) {
				return targetBone.position - cachedTransform.parent.position;
			} else {
				return targetBone.position;
			}
		}
	}

	public GameObject testCollider;
	private bool interruptAttackImpl = false;
	/// <summary>
	/// Locks every action except pushback. For the whole swing it turns on testCollider and stops
	/// collisions between the Player and Enemy layers.
	/// </summary>
	private IEnumerator AttackImpl() {
		attacking = true;
		allowAttack = false;
		allowBlock = false;
		allowJump = false;
		allowRotate = false;
		allowMovement = false;
		interruptAttackImpl = false;
		testCollider.active = true;
		Physics.IgnoreLayerCollision(LayerMask.NameToLayer("Player"), LayerMask.NameToLayer("Enemy"), true);
		
		float fadeTime = character.properties.GetFadeInTime(baseAttackAnimation);
		
		Animation anim = character.animation;
		
		anim[baseAttackAnimation].time = 0;
		anim.CrossFade(baseAttackAnimation, fadeTime);
		
		bool preparing = true;
		bool extendedAttack = false;
		
		yield return null;
		yield return null;
		
		// Sampled two frames after the crossfade starts. Its flattened change by the end of the
		// swing is applied as a Move below.
		Vector3 basePos = targetBone.localPosition;
		
		while (anim.IsPlaying(baseAttackAnimation) && anim[baseAttackAnimation].normalizedTime < 1f && !interruptAttackImpl) {
			yield return null;
			// The damage window opens once the clip passes prepareAttackEndTime. With attackFactor
			// 1 during a burst, that is 25 * 3 = 75 damage, scored as specialMelee.
			if (preparing && anim[baseAttackAnimation].normalizedTime >= prepareAttackEndTime) {
				preparing = false;
				character.attackState.DoAttack(new CharacterAttackState.AttackType(normalAttackDamage * damageMultiplier * info.attackFactor, damageMultiplier > 2f ? Scoring.MoveType.specialMelee : Scoring.MoveType.melee));
			}
			// Pressing attack again during the base swing queues the follow-up swing.
			if (Input.GetButtonDown(attackKey)) {
				extendedAttack = true;
			}
		}
		
		string nextAnim;
		// The follow-up plays only if it was queued, its clip exists and the swing was not
		// interrupted.
		if (extendedAttack && anim[followUpAttackAnimation] != null && !interruptAttackImpl) {
			anim.CrossFade(followUpAttackAnimation, 0f);
			while (anim.IsPlaying(followUpAttackAnimation) && anim[followUpAttackAnimation].normalizedTime < 1f && !interruptAttackImpl) {
				yield return null;
			}
			
			nextAnim = followUpAttackToIdle;
		} else {
			nextAnim = baseAttackToIdle;
		}
		
		// Damage stops as soon as the return-to-idle clip begins, whichever swing came before it.
		anim.CrossFade(nextAnim, 0f);
		character.attackState.StopAttack();
		while (anim.IsPlaying(nextAnim) && anim[nextAnim].normalizedTime < 1f && !interruptAttackImpl) {
			yield return null;
		}
		
		// The bone's local drift is flattened and turned into world space by the character's
		// rotation. Cloth is disabled across this Move and re-enabled afterward.
		Vector3 offset = cachedTransform.TransformDirection(Utils.FlattenY(targetBone.localPosition - basePos));
		if (cloth) {
			cloth.enabled = false;
		}
		controller.Move(offset);
		character.movementAnimation.Forget(1);
		anim.Stop(baseAttackAnimation);
		anim.Stop(nextAnim);
		anim.Blend(idleAnimation, 1f, 0f);

		// When interrupted, the first entry of hitAnims plays before any control is released,
		// unless a hit reaction is already running.
		if (interruptAttackImpl) {
			if (cloth) {
				cloth.enabled = true;
			}
			SendMessage("StopTrailRender");
			if (!takingHit) {
				takingHit = true;
				
				string name = hitAnims[0];
				character.animation[name].time = 0;
				character.animation.CrossFade(name, fadeTime);
				while (character.animation[name].normalizedTime < 1f) {
					yield return null;
				}
				character.animation.Blend(name, 0f, fadeTime);
				yield return new WaitForSeconds(fadeTime);
				takingHit = false;
			}
		}
		
		// Releases exactly the five locks taken at the start.
		allowAttack = true;
		allowJump = true;
		allowBlock = true;
		allowMovement = true;
		attacking = false;
		allowRotate = true;
		
		// Turned off only after the reaction, so the collider and layer rule stay in force during
		// an interrupted hit.
		testCollider.active = false;
		Physics.IgnoreLayerCollision(LayerMask.NameToLayer("Player"), LayerMask.NameToLayer("Enemy"), false);
		
		if (cloth) {
			cloth.enabled = true;
		}
		
		yield return null;
	}
	
	/// <summary>
	/// Must be paired with StopSlowDown, which restores the saved time scale.
	/// </summary>
	public void StartSlowDown() {
		pace = Time.timeScale;
		Time.timeScale = 0.3f;
	}
	
	public void StopSlowDown() {
		Time.timeScale = pace;
	}
	
	public void StartPropel() {
		StartCoroutine("PropelImpl");
	}
	
	public void StopPropel() {
		interruptSpecial = true;
	}
	
	public void ShakeCamera() {
		GameObject.FindWithTag("CameraSystem").GetComponent<CameraShaker>().Shake(0.05f);
	}
	
	public void Scream() {
		ManagedAudio.GetClip(propelSound).PlayOnce();
	}
	
	/// <summary>
	/// Moves the character forward at propelForce per second with gravity off. It stops when
	/// SpecialMoveImpl clears propel, when StopPropel is called, or when the character hits
	/// something on its sides.
	/// </summary>
	private IEnumerator PropelImpl() {
		propel = true;
		
		GameObject propelToDestroy = null;
		
		if (forwardMovePrefab) {
			propelToDestroy = (GameObject)Instantiate(forwardMovePrefab, cachedTransform.position + cachedTransform.TransformDirection(boostOffset), cachedTransform.rotation);
			propelToDestroy.transform.parent = cachedTransform;
		}
		
		ManagedClip propelClip = ManagedAudio.GetClip(propelSound);
		AudioSource aus = propelClip.PlayOnce();
		
		float bck = gravityFraction;
		gravityFraction = 0f;
		// Sets the object's layer to PlayerWallsOnly for the dash. The restore below always sets
		// the layer back to Player.
		gameObject.layer = LayerMask.NameToLayer("PlayerWallsOnly");
		interruptSpecial = false;
		// interruptSpecial is cleared only here. It stays set after the loop, which also ends the
		// follow-up loop of SpecialMoveImpl.
		while (propel && !interruptSpecial) {
			Vector3 propelVector = cachedTransform.forward * propelForce * Time.deltaTime;
			CollisionFlags flags = controller.Move(propelVector);
			// Replaced after every Move, so a side collision ends the dash on the next check.
			interruptSpecial = ((flags & CollisionFlags.Sides) != 0);
			yield return null;
		}
		
		// The impact sound plays for both a side hit and StopPropel, because both leave
		// interruptSpecial set.
		if (interruptSpecial) {
			ManagedAudio.GetClip(propelCollisionSound).PlayOnce();
		}
		
		if (postPropelPrefab && postPropelPosition) {
			Spawn(postPropelPrefab, postPropelPosition.position, Quaternion.identity);
		}
		
		// Gravity and the layer are restored before the sound fade, so control is back while the
		// sound is still fading.
		gameObject.layer = LayerMask.NameToLayer("Player");
		if (propelToDestroy != null) {
			propelToDestroy.SendMessage("Die", SendMessageOptions.DontRequireReceiver);
		}
		gravityFraction = bck;
		
		// The Timer reads true while running, and its progress goes from 0 to 1. The volume fades
		// from 1 to 0 over 0.3 s.
		Timer t = new Timer(0.3f);
		while (t) {
			if (aus) {
				aus.volume = Channels.VolumeForClip(propelClip, Mathf.Lerp(1f, 0f, t.progress));
			}
			yield return null;
		}
	}
	
	private void StartBurst() {
		StartCoroutine("BurstImpl");
	}
	
	private void StopBurst() {
		interruptBurst = true;
	}

	/// <summary>
	/// Moves the tip by extensionSize along local -z. NormalSwordTip undoes it, so the two calls
	/// must stay paired.
	/// </summary>
	private void ExtendSwordTip() {
		weaponTip.localPosition -= Vector3.forward * extensionSize;
	}
	
	private void NormalSwordTip() {
		weaponTip.localPosition += Vector3.forward * extensionSize;
	}
	
	/// <summary>
	/// Saves the current bone and sword rotation, then makes the sword follow burstFollow with a
	/// fixed local rotation. SwordToSwordBone relies on these saved values.
	/// </summary>
	private void SwordToHandBone() {		
		restore = swordFollowBone.bone;
		Transform tf = swordFollowBone.transform.Find("Sword");
		rq = tf.localRotation;
		swordFollowBone.bone = burstFollow;
		tf.localRotation = Quaternion.Euler(0f, 180f, 180f);
	}
	
	/// <summary>
	/// Must follow SwordToHandBone. Otherwise restore and rq still hold their earlier values.
	/// </summary>
	private void SwordToSwordBone() {
		Transform tf = swordFollowBone.transform.Find("Sword");
		swordFollowBone.bone = restore;
		tf.localRotation = rq;
	}
	
	/// <summary>
	/// Triples attack damage and lights the sword flames until flameAttackDuration passes or
	/// StopBurst is called.
	/// </summary>
	private IEnumerator BurstImpl() {
		GetComponent<WeaponTrailRenderControl>().SwapToAlternateMaterial();
		
		// Reset to 1 when the burst ends. A second burst started during the first sets it to 3
		// again.
		damageMultiplier = 3f;
		interruptBurst = false;
		swordFlameEmitter.emit = true;
		
		// Halves crackle.desiredVolume before the looping sound starts on the flame emitter.
		ManagedClip c = ManagedAudio.GetClip((string)Utils.PickRandom(igniteSword));
		ManagedClip crackle = ManagedAudio.GetClip(fireCrackle);
		
		c.PlayOnce(cachedTransform.position);
		crackle.desiredVolume *= 0.5f;
		AudioSource aus = crackle.PlayLooping(swordFlameEmitter.gameObject);
		
		Timer t = new Timer(flameAttackDuration);
		while (t && !interruptBurst) {
			yield return null;
		}
		
		crackle.CleanUp(aus);
		damageMultiplier = 1f;
		swordFlameEmitter.emit = false;
		
		GetComponent<WeaponTrailRenderControl>().SwapToNormalMaterial();
	}
	
	/// <summary>
	/// Chooses the enemy closest to the character's forward axis among those in front of it, with
	/// an AIObject and between nearRange and farRange.
	/// </summary>
	private Transform FindTarget(string targetTag, Transform shotSource, Vector3 fwd, Vector3 up, Vector3 right, float nearRange, float farRange, float coneAngle) {
		GameObject[] enemies = GameObject.FindGameObjectsWithTag(targetTag);
		Vector3 sourcePos = shotSource.position;
		// The planes take the character's own axes and pass through shotSource.
		Plane verticalBox = new Plane(cachedTransform.up, sourcePos);
		Plane horizontalBox = new Plane(cachedTransform.right, sourcePos);
		Plane inFrontPlane = new Plane(cachedTransform.forward, sourcePos);
		float closest = float.PositiveInfinity;
		GameObject found = null;
		foreach(GameObject enemy in enemies) {
			Vector3 enemyPos = enemy.transform.position;
			// Skips enemies behind the plane through the source.
			if(!inFrontPlane.GetSide(enemyPos)) {
				continue;
			}
			if(!enemy.GetComponent<AIObject>()) {
				continue;
			}
			// The signed distances to the up and right planes form the enemy's offset from the
			// forward axis. Its length is the perpendicular distance from that axis.
			Vector2 coords = new Vector2(verticalBox.GetDistanceToPoint(enemyPos), horizontalBox.GetDistanceToPoint(enemyPos));
			float dist = (sourcePos - enemyPos).magnitude;
			float localDist = coords.magnitude;
			
			// localDist never exceeds dist. With coneAngle 50, as SpecialMoveImpl passes it, the
			// cone test always succeeds, so only the range and the in-front checks filter.
			bool aligned = dist < farRange && dist > nearRange && localDist < dist * coneAngle;
			if(aligned && localDist < closest) {
				closest = localDist;
				found = enemy;
				continue;
			}
		}
		if(found != null) {
			return found.transform;
		} else {
			return null;
		}
	}
	
	private void StartFollowUpPrefab() {
		StartCoroutine("FollowUpPrefabImpl");
	}
	
	/// <summary>
	/// followUpRunning stays true until whatever CutSequence.Play returns finishes. SpecialMoveImpl
	/// waits on that flag.
	/// </summary>
	private IEnumerator FollowUpPrefabImpl() {
		followUpRunning = true;
		GameObject obj = Spawn(followUpPrefab, cachedTransform.position, Quaternion.identity);
		yield return obj.GetComponent<CutSequence>().Play();
		followUpRunning = false;
	}

	/// <summary>
	/// Points followUpPrefab at this object so that SpecialMoveImpl waits on followUpRunning. toss
	/// is picked up in LateUpdate, which starts TossImpl.
	/// </summary>
	private void TossWeapons() {
		followUpPrefab = gameObject;
		followUpRunning = true;
		toss = true;
	}

	private bool toss = false;
	/// <summary>
	/// Throws the weapons from their average position toward specialMoveTarget and holds
	/// followUpRunning until the throw stops flying.
	/// </summary>
	private IEnumerator TossImpl() {
		Vector3 avg = Vector3.zero;
		foreach (GameObject go in weapons) {
			avg += go.transform.position;
		}
		// With an empty weapons list this divides a zero vector by 0.
		avg /= weapons.Count;
		followUpPrefab = Spawn(throwPrefab, avg, cachedTransform.rotation);
		ThrowScript ts = followUpPrefab.GetComponent<ThrowScript>();
		ts.Run(weapons, specialMoveTarget, cachedTransform.forward);
		while (ts.flying) {
			yield return null;
		}
		followUpRunning = false;
		Destroy(followUpPrefab);
		followUpPrefab = null;
	}
	
	/// <summary>
	/// The toss flag is cleared right after TossImpl starts, so each TossWeapons call starts one
	/// toss.
	/// </summary>
	private void LateUpdate() {
		if (toss) {
			StartCoroutine("TossImpl");
			toss = false;
		}
	}
	
	/// <summary>
	/// Locks every action, pushback included, and adds an immunity holder for the whole move.
	/// </summary>
	private IEnumerator SpecialMoveImpl(SpecialMove special) {
		attacking = true;
		allowAttack = false;
		allowBlock = false;
		allowJump = false;
		allowMovement = false;
		allowRotate = false;
		allowPushback = false;
		immune = true;
		
		// Any enemy in front of the character within 1 to 100 units can be chosen. The target is
		// told to block all action until the move ends.
		Transform target = FindTarget("Enemy", cachedTransform, cachedTransform.forward, cachedTransform.up, cachedTransform.right, 1f, 100f, 50f);
		specialMoveTarget = target;
		if (target != null) {
			target.SendMessage("BlockAllAction", SendMessageOptions.RequireReceiver);
			
			Vector3 from = cachedTransform.forward;
			Vector3 to = Utils.FlattenY((target.position - cachedTransform.position).normalized);
			
			if (special.rotateToTarget) {
				// The turn lasts 0.1 s scaled by how far the character is turned away: 0 when
				// already facing the target, 0.2 s when facing away.
				Timer t = new Timer(0.1f * (1f - Vector3.Dot(from, to)));
				while (t) {
					cachedTransform.forward = Vector3.Slerp(from, to, t.progress);
					yield return null;
				}
				cachedTransform.forward = to;
			}
			
			// The target is checked again because it may have been destroyed during the turn.
			if (target) {
				Timer blockTimer = new Timer(8f);
				from = cachedTransform.position;
				to = target.position;
				to.y = from.y;
				// The offset is fixed at 95% of idealDistance along the first approach direction,
				// so the character aims just inside the ideal range. With idealDistance 2, it
				// stops about 1.9 units short of the target.
				Vector3 off = (to - from).normalized * (special.idealDistance * 0.95f);
				// The approach runs only for a positive idealDistance, while the target is farther
				// than that, for at most 8 s. It moves at most moveSpeed per second.
				while (special.idealDistance > 0f && special.idealDistance * special.idealDistance < (to - from).sqrMagnitude && blockTimer) {
					from = cachedTransform.position;
					to = target.position;
					float s = moveSpeed * Time.deltaTime;
					Vector3 v = Utils.ClampVector(to - off - from, 1f) * s;
					cachedTransform.forward = to - from;
					controller.Move(v);
					yield return null;
				}
				GetComponentInChildren<Animation>().Blend("run", 0f, 0.3f);
			}
		}
		
		// Movement animation and footsteps are switched off while the special clips play.
		GetComponent<CharacterMovementAnimation>().enabled = false;
		SendMessage("DisableFootsteps", SendMessageOptions.RequireReceiver);
		
		Animation anim = character.animation;
		character.animation[special.name].time = 0;
		character.animation.CrossFade(special.name, 0.1f);
		
		// Damage starts 0.1 s after the crossfade begins, which matches its fade time.
		yield return new WaitForSeconds(0.1f);
		if (special.doWeaponDamage) {
			character.attackState.DoAttack(new CharacterAttackState.AttackType(special.damage * info.attackFactor, Scoring.MoveType.special));
		}
		
		GameObject go = GameObject.FindWithTag("CameraSystem");
		CameraDirector director = go.GetComponentInChildren<CameraDirector>();
		director.StartSpecialMove(cameraBone, targetBone, special.fadeToEffect);
		
		while (character.animation[special.name].normalizedTime < 1f) {
			yield return null;
		}
		// An empty or null followUp skips the second clip.
		if (!string.IsNullOrEmpty(special.followUp)) {
		character.animation[special.followUp].time = 0f;
			character.animation.Blend(special.followUp, 1f);
			Timer tt = new Timer(special.followUpDuration);
			// The loop runs until the clip has finished and followUpDuration has elapsed, or until
			// interruptSpecial is set.
			while (anim[special.followUp].normalizedTime < 1f || tt) {
				if (interruptSpecial) {
					break;
				}
				yield return null;
			}
			character.animation.Blend(special.followUp, 0f, 0.1f);
		}
		
		// A running follow-up, whether a cut sequence or a toss, holds the move open until it
		// clears followUpRunning.
		if (followUpPrefab != null) {
			while (followUpRunning) {
				yield return null;
			}
		}
		
		GetComponent<CharacterMovementAnimation>().enabled = true;
		
		// Ends any PropelImpl loop that was started during the move.
		propel = false;
		
		anim.Blend(special.name, 0f, 0.1f);
		director.EndSpecialMove(special.fadeAfterEffect);
		if (special.doWeaponDamage) {
			character.attackState.StopAttack();
		}
		
		if (target) {
			target.SendMessage("ContinueAllAction", SendMessageOptions.RequireReceiver);
		}
		GetComponent<CharacterMovementAnimation>().enabled = true;
		SendMessage("EnableFootsteps", SendMessageOptions.RequireReceiver);
		allowPushback = true;
		allowAttack = true;
		allowBlock = true;
		allowJump = true;
		allowMovement = true;
		allowRotate = true;
		attacking = false;
		immune = false;
	}
	
	/// <summary>
	/// Deals damage from the jump until landing. Only attack and block are locked, so air movement
	/// stays under player control.
	/// </summary>
	private IEnumerator JumpAttackMove() {
		attacking = true;
		allowAttack = false;
		allowBlock = false;
		
		character.animation[jumpAttack].time = 0f;
		character.animation.CrossFade(jumpAttack, character.properties.GetFadeInTime(jumpAttack));
		
		character.attackState.DoAttack(new CharacterAttackState.AttackType(jumpAttackDamage * info.attackFactor, Scoring.MoveType.melee));
		
		while (!grounded) {
			yield return null;
		}
		
		character.attackState.StopAttack();
		
		character.animation.Blend(jumpAttack, 0f, 0.1f);
		
		allowAttack = true;
		allowBlock = true;
		attacking = false;
	}
	
	/// <summary>
	/// Waits for the rise to slow to jumpAttackSpeedLimit, then deals crash damage until landing.
	/// </summary>
	private IEnumerator CrashAttackMove() {
		attacking = true;
		allowAttack = false;
		allowBlock = false;
		
		while (upwardSpeed > jumpAttackSpeedLimit) {
			yield return null;
		}
		
		character.animation[crashAttack].time = 0f;
		character.animation.CrossFade(crashAttack, character.properties.GetFadeInTime(crashAttack));
		
		character.attackState.DoAttack(new CharacterAttackState.AttackType(crashAttackDamage * info.attackFactor, Scoring.MoveType.crash));
		// Calls stats.Subtract with 10 when the crash starts.
		character.stats.Subtract(10);
		
		while (!grounded) {
			yield return null;
		}
		
		character.attackState.StopAttack();
		
		// On landing it spawns jumpAttackPrefab and deals crash damage to enemies within 5 units.
		SpawnJumpPrefab();
		
		yield return new WaitForSeconds(0.3f);
		
		character.animation.Blend(crashAttack, 0f, 0.3f);
		
		allowAttack = true;
		allowBlock = true;
		attacking = false;
		
		// Breaks every Destructable within crashAttackRadius once the recovery is over. Each of
		// these objects must have a DestructableObject.
		GameObject[] destructables = GameObject.FindGameObjectsWithTag("Destructable");
		if (destructables != null) {
			foreach (GameObject go in destructables) {
				if ((go.transform.position - transform.position).sqrMagnitude <= crashAttackRadius * crashAttackRadius) {
					go.GetComponent<DestructableObject>().Break(gameObject);
				}
			}
		}
	}
	
	/// <summary>
	/// Jump sequence: wind-up, takeoff, airtime, landing. Block and jump stay locked until landing,
	/// and movement returns at takeoff.
	/// </summary>
	private IEnumerator JumpImpl() {
		allowBlock = false;
		allowMovement = false;
		allowJump = false;
		doingPreJump = true;
		float fadeTime = character.properties.GetFadeInTime(preJumpAnimation);
		character.animation.CrossFade(preJumpAnimation, fadeTime);
		
		// A fallback limit of one full clip length in seconds, in case the clip never reaches
		// preJumpFadeOutNormalizedTime.
		Timer t = new Timer(character.animation[preJumpAnimation].length / character.animation[preJumpAnimation].speed);
		while (character.animation[preJumpAnimation].normalizedTime < preJumpFadeOutNormalizedTime && t) {
			yield return null;
		}
		doingPreJump = false;
		allowMovement = true;
		// Coroutines resume after Update, so this comes after Update's grounded zeroing, and the
		// next frame's Move lifts the character.
		upwardSpeed = jumpSpeed;
		// Waits first to leave the ground and then to land again, so the landing check does not
		// end on the takeoff frame.
		while (grounded) {
			yield return null;
		}
		while (!grounded) {
			yield return null;
		}
		
		allowBlock = true;
		allowJump = true;
	}
	
	/// <summary>
	/// Raises the timed shield unless one is already up.
	/// </summary>
	public void Immunity() {
		StartCoroutine("ImmuneImpl");
	}
	
	private IEnumerator ImmuneImpl() {
		// A shield already up runs on alone: a second run would share its renderer and immunity.
		if (shieldRenderer) yield break;
		// Clears any penalty left from an earlier shield before immunity starts.
		subtractShieldTime = 0f;
		immune = true;
		GameObject go = Spawn(shieldPrefab, targetBone.position + Vector3.up * 0.1f, Quaternion.identity);
		go.transform.parent = targetBone;
		shieldRenderer = go.GetComponentInChildren<Renderer>();
		baseShieldColor = shieldBase;
		addShieldColor = Color.clear;
		Color from = Color.clear;
		Color to = baseShieldColor;
		
		baseShieldColor = from;
		Timer t = new Timer(1f);
		while (t) {
			baseShieldColor = Color.Lerp(from, to, t.progress);
			SetShieldColor();
			
			yield return null;
		}
		baseShieldColor = to;
		
		// Hold phase. Penalties queued by ShieldFlash come off the remaining time: with
		// immunityTime 10 and four flashes of 0.5 each, the hold lasts 8 s.
		t = new Timer(immunityTime);
		while (t) {
			if (subtractShieldTime > 0) {
				t.SubtractDuration(subtractShieldTime);
				subtractShieldTime = 0;
			}
			SetShieldColor();
			yield return null;
		}
		
		t = new Timer(1f);
		while (t) {
			baseShieldColor = Color.Lerp(to, from, t.progress);
			SetShieldColor();
			yield return null;
		}
		
		go.transform.parent = null;
		immune = false;
		shieldRenderer = null;
		Destroy(go);
	}
	
	/// <summary>
	/// Needs an active shield, because shieldRenderer is null outside ImmuneImpl.
	/// </summary>
	private void SetShieldColor() {
		shieldRenderer.material.color = baseShieldColor + addShieldColor;
	}
	
	/// <summary>
	/// Restarted on each shielded hit. It starts from the current flash colour, so a restart does
	/// not jump, and it queues one shieldHitPenalty halfway through.
	/// </summary>
	private IEnumerator ShieldFlash() {
		Color to = shieldFlashAdd;
		Color from = addShieldColor;
		Timer t = new Timer(shieldFlashTime * 0.5f);
		while (t) {
			addShieldColor = Color.Lerp(from, to, t.progress);
			yield return null;
		}
		subtractShieldTime = shieldHitPenalty;
		addShieldColor = to;
		t = new Timer(shieldFlashTime * 0.5f);
		while (t) {
			addShieldColor = Color.Lerp(to, Color.clear, t.progress);
			yield return null;
		}
		addShieldColor = Color.clear;
	}
	
	/// <summary>
	/// Hit shakes the camera. Block does not.
	/// </summary>
	private void Hit(CharacterAttackState.AttackType damageType) {
		GameObject.FindWithTag("CameraSystem").GetComponent<CameraShaker>().Shake(0.2f);
		TakeHit(damageType, false);
	}
	
	private void Block(CharacterAttackState.AttackType damageType) {
		TakeHit(damageType, true);
	}
	
	/// <summary>
	/// Ignored while a hit reaction runs or when the attack has no source.
	/// </summary>
	private void TakeHit(CharacterAttackState.AttackType damageType, bool blocking) {
		GameObject source = damageType.source;
		// The source is needed to work out the pushback direction.
		if (!takingHit && source) {
			string[] anims = blocking ? blockingHitAnims : hitAnims;
			
			if (blocking) {
				if (damageType.type == Scoring.MoveType.arrow) {
					GetComponentInChildren<WeaponSlashEffect>().DeflectArrow(source);
				}
				GetComponentInChildren<WeaponSlashEffect>().BlockFlash();
			} else {
				// The shield flash replaces the body flash while immune. Immunity here does not
				// stop the reaction clip, which only character.stats.immune does.
				if (!immune) {
					GetComponent<PlayerHitFlash>().Flash();
				} else {
					StopCoroutine("ShieldFlash");
					StartCoroutine("ShieldFlash");
				}
			}
			
			// Both the reaction and the pushback depend on the stats immunity and not on this
			// class's own immunity counter.
			if (!character.stats.immune) {
				StartCoroutine(TakeHitImpl(anims));
				if (allowPushback) {
					applyForce = true;
					// Points away from the attacker. backForceImpulse is the first frame's
					// displacement, because Update adds the vector without scaling it by
					// deltaTime.
					forceVector = (source.transform.position - cachedTransform.position).normalized * -backForceImpulse;
				}
			}
		}
	}
	
	/// <summary>
	/// Plays a hit reaction with no flash and no pushback.
	/// </summary>
	public void TakeHit() {
		if (!takingHit) {
			StartCoroutine(TakeHitImpl(hitAnims));
		}
	}
	
	public void DealtHit(CharacterAttackStateCollider collider) {
		GetComponentInChildren<WeaponSlashEffect>().Flash();
	}
	
	public void WasBlocked(CharacterAttackStateCollider collider) {
	}
	
	/// <summary>
	/// Locks movement, rotation, jumping and attacking, but not blocking or pushback, while a
	/// random reaction clip plays. StartHit and EndHit are sent around it.
	/// </summary>
	protected IEnumerator TakeHitImpl(string[] anims) {
		// An empty list returns before any lock is taken or takingHit is set.
		if (anims.Length == 0) {
			yield break;
		}
		
		character.Broadcast("StartHit");
		
		takingHit = true;
		allowMovement = false;
		allowRotate = false;
		allowJump = false;
		allowAttack = false;
		
		// The upper bound of the integer Random.Range is exclusive, so every index is valid.
		int index = Random.Range(0, anims.Length);
		string name = anims[index];
		
		Animation anim = character.animation;
		float fadeTime = character.properties.GetFadeInTime(name);
		character.animation[name].time = 0;
		anim.CrossFade(name, fadeTime);
		while (anim[name].normalizedTime < 1f) {
			yield return null;
		}
		anim.Blend(name, 0f, fadeTime);
		
		takingHit = false;
		
		allowAttack = true;
		allowMovement = true;
		allowRotate = true;
		allowJump = true;
		
		character.Broadcast("EndHit");
	}
}
