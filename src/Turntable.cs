using UnityEngine;
using System.Collections;

/// <summary>
/// Shows one character on a pedestal, rendered by its own camera into a render texture that is
/// drawn in the GUI together with a name and three stat bars.
/// </summary>
public class Turntable : MonoBehaviour
{

	// translator containing localized word for statistics
	private Translator statsTranslator;

	// prefab of selected character on turntable
	private GameObject selectedCharacter;

	// clone of selected character
	private GameObject character;

	// overlaying clone
	private GameObject characterOverlay;

	// workshop stats of the selected character, if any
	private CharBlueprint blueprint;

	// character attributes
	public int attack
	{
		get
		{
			// Blueprint stats take precedence over the prefab's own CharacterInformation, so a
			// challenge can show a customised fighter.
			if (blueprint != null)
				return blueprint.attack;
			else
				return selectedCharacter.GetComponent<CharacterInformation>().attack;
		}
	}

	public int defence
	{
		get
		{
			if (blueprint != null)
				return blueprint.defence;
			else
				return selectedCharacter.GetComponent<CharacterInformation>().defence;
		}
	}

	public int speed
	{
		get
		{
			if (blueprint != null)
				return blueprint.speed;
			else
				return selectedCharacter.GetComponent<CharacterInformation>().speed;
		}
	}

	/// <summary>
	/// Hides the inherited Object.name, so "name" inside this class means the character's display
	/// name, not the GameObject's.
	/// </summary>
	public string name
	{
		get
		{
			return selectedCharacter.GetComponent<CharacterInformation>().name;
		}
	}

	// bg image for stats
	public Texture2D statBarBG;
	public Texture2D statBarFG;	

	// image for character pedestal in menu
	public Texture2D pedestal;

	// image for character background in menu
	public Texture2D backdrop;

	// material for outline shader
	public Material overlayMaterial;

	// overlay meshes need to look like our mesh
	private Transform charTrans, overlayTrans;

	public string bgElement = "CHARACTERSTATS";
	public string nameElement = "CHAR_NAME";
	public string statsElement = "CHAR_STATS";

	// prefab for the camera to use
	public GameObject turnTableCamPrefab;

	// render target and its size
	private RenderTexture renderTexture;
	public int renderTextureWidth = 256;
	public int renderTextureHeight = 512;

	public LayerMask replaceLayers;
	public int replaceToLayer = 1;

	public string characterViewElement = "CHARACTERVIEW";

	// current alpha value
	private float alpha;

	// turn on to let the character rotate as in the character selection
	public bool rotateCharacter;

	// visual clip to play
	private string clip = string.Empty;

	// the camera
	private GameObject cam;

	// Use this for initialization
	void Start () {
			
		statsTranslator = Languages.GetTranslator( "localization" );		
		
		// The camera must exist before SetTextureSize, which assigns its target texture and
		// culling mask.
		cam = (GameObject)Instantiate( turnTableCamPrefab, new Vector3(0, 0.8f, -1.8f), Quaternion.identity );	

		// Setups render texture target and width/height		
		SetTextureSize();	
		
		FadeTo( 1.0f, 0.5f );
	}

	private void SetTextureSize()
	{
		// Release the old texture on resize so each size change does not leak GPU memory.
		if( renderTexture )
			Destroy( renderTexture );

		Rect r = Master2D.Rectangle( characterViewElement );
		renderTextureWidth = (int)r.width;
		renderTextureHeight = (int)r.height;
		// Sized to match the GUI rect exactly, so the view is drawn 1:1 with no stretching; 16 is
		// the depth buffer bit count.
		renderTexture = new RenderTexture( renderTextureWidth, renderTextureHeight, 16 );
		cam.camera.targetTexture = renderTexture;			
		// The camera sees only the layer that ReplaceLayers moves the character onto, so the rest
		// of the scene stays out of the view.
		cam.camera.cullingMask = Utils.GetLayer( replaceToLayer );
		// Cast first to avoid integer division; with 256x512 the aspect is 0.5, where integer
		// division would give 0.
		cam.camera.aspect = (float)renderTextureWidth / renderTextureHeight;
	}

	// delete things when destroyed
	private void OnSafeDestroy()
	{
		Destroy( cam );
		Destroy( character );
		Destroy( characterOverlay );
		Destroy( renderTexture );
	}

	// makes all objects in a tree to a new layer if they have a layer that is in the mask
	void ReplaceLayers( GameObject go )
	{
		Component[] renderers = go.GetComponentsInChildren<Renderer>(); 
		foreach( Renderer r in renderers )
		{
			// Only renderers on layers in replaceLayers are moved; any others keep their layer and
			// stay hidden from the turntable camera.
			if( Utils.ContainsLayer( replaceLayers, r.gameObject.layer ) )
				r.gameObject.layer = replaceToLayer;
		}
	}

	// duplicates a character in the 3d store, replacing materials with the outline shader //
	void MakeOverlay(Transform t)
	{
		// instantiate the mesh
		characterOverlay = (GameObject)Instantiate( t.gameObject, t.position, t.rotation );
		// Parented to the source so the overlay follows the character's rotation on the turntable.
		characterOverlay.transform.parent = t;
		ReplaceLayers( characterOverlay );
		Component[] renderers = characterOverlay.GetComponentsInChildren<Renderer>(); 
		foreach( Renderer r in renderers )
		{
			// Instantiate materials and make array same length as current materials
			Material[] originalMaterials = r.materials;
			// One overlay material for each original slot, so a renderer with several submeshes
			// gets an outline on all of them.
			Material[] newMaterials = new Material[originalMaterials.Length];

			// Now for each material in the new array change it to be new instance of overlay material
			for (int i = 0; i < newMaterials.Length; i++)
			{
				newMaterials[i] = new Material(overlayMaterial);
			}
			r.materials = newMaterials; 
		} 

		// remove components that might change things
		PlayerControl pc = characterOverlay.GetComponent<PlayerControl>();
		// The clone keeps its PlayerControl, so its coroutines are stopped and it is disabled to
		// keep it from reacting to input; cloth stays enabled so it keeps moving.
		pc.StopAllCoroutines();
		if( pc.cloth )
		{
			pc.cloth.enabled = true;
		}
		pc.enabled = false;
	}
	
	public void SetActiveCharacter( GameObject prefab )
	{
		SetActiveCharacter( prefab, null );
	}

	public void SetActiveCharacter( GameObject prefab, CharBlueprint c )
	{
		// remember workshop stats
		blueprint = c;

		// get the component that holds the animation name
		CharacterInformation info = prefab.GetComponent<CharacterInformation>();
		
		selectedCharacter = prefab;

		// The character faces the camera (-forward) turned by mainMenuAngle degrees about Y; for
		// an angle of 0 it looks straight at the camera at z -1.8.
		character = (GameObject)Instantiate( prefab, Vector3.zero, Quaternion.LookRotation(Quaternion.Euler( 0, -info.mainMenuAngle, 0) * -Vector3.forward));
							
		// create the overlay //
		Animation anim = character.GetComponentInChildren<Animation>();		
		charTrans = character.transform;

		// Layers have to be replaced before MakeOverlay, because the overlay is cloned from the
		// character and then gets its own replacement pass.
		ReplaceLayers( character );
		MakeOverlay( charTrans );	
				
		// Particle emitters are removed only from the character after the overlay is cloned, so
		// the overlay copy keeps its emitters.
		foreach( ParticleEmitter e in charTrans.GetComponentsInChildren<ParticleEmitter>() )
			Destroy( e );

		PlayerControl pc = character.GetComponent<PlayerControl>();
		pc.StopAllCoroutines();
		if( pc.cloth )
		{
			pc.cloth.enabled = true;
		}
		pc.enabled = false;
		
		// if there exists a visual action clip, apply the clip to both the instantiated character prefab
		// and its overlay
		clip = info.mainMenuAnimation;
		if( !string.IsNullOrEmpty( clip ) )
		{
			// remove movement ai from the clones because they should stay idle
			character.GetComponent<CharacterMovementAnimation>().enabled = false;
			characterOverlay.GetComponent<CharacterMovementAnimation>().enabled = false;

			// Both clones get the same crossfade, so the outline overlay stays in step with the
			// mesh under it.
			anim.CrossFade( clip );
			characterOverlay.GetComponentInChildren<Animation>().CrossFade( clip );
		}
	}

	// Update is called once per frame
	void Update ()
	{
		Rect r = Master2D.Rectangle( characterViewElement );
		// Follows GUI layout changes, such as a resolution change, by rebuilding the texture
		// whenever the element size differs.
		if( renderTexture.width != (int)r.width || renderTexture.height != (int)r.height )
			SetTextureSize();

		// make character rotate
		if( charTrans != null && rotateCharacter )
			charTrans.Rotate(0, 50 * Time.deltaTime, 0);		
	}
	
	// Draws stat bar.
	public static void DrawStatBar( string textID, string elementIdentifier, Texture2D statBarBG, Texture2D statBarFG, int row, int val, int max, Translator statsTranslator )
	{
		// Draw localized stat name
		Master2D.TextWithOutline( Master2D.Rectangle( elementIdentifier, 0, row ), statsTranslator.Translate( textID ),
												GUIStyles.GetStyle( "stats_table", statsTranslator.font ) );

		// Draw bg			
		Rect r = Master2D.Rectangle( elementIdentifier, 1, row );

		// center it vertically
		r.y += (r.height - statBarBG.height) / 2;
		// Center vertically, e.g. a 30 px row with a 10 px bar starts 10 px down.
		r.height = statBarBG.height;

		GUI.DrawTexture( r, statBarBG );

		// cut off sides a pixel so we can see it right. ;)
		r.width -= 2;

		// calc scale based on given stat and max possible stat
		r.width *= (float)val / max;

		// move things over one pixel to compensate for removals, same for height
		// after width because it's needed for scale
		r.x++;
		r.height -= 2;
		r.y++;
		GUI.DrawTexture( r, statBarFG );
	}	

	public Coroutine FadeTo( float val, float dur )
	{
		return StartCoroutine( FadeImpl( val, dur ) );
	}

	private IEnumerator FadeImpl( float to, float dur )
	{
		// Starts from the current alpha, so a fade that interrupts another continues from where it
		// is instead of jumping.
		float from = alpha;

		Timer t = new Timer( dur );
		while( t )
		{
			alpha = Mathf.Lerp( from, to, t.progress );
			yield return null;
		}

		// Sets the exact target value after the loop, because the last frame's progress may stop
		// short of 1.
		alpha = to;
	}

	void OnGUI()
	{
		if( selectedCharacter )
		{
			GUI.color = new Color( 1.0f, 1.0f, 1.0f, alpha );

				Master2D.Image( bgElement );				

				Master2D.TextWithOutline( Master2D.Rectangle( nameElement ), name,
											GUIStyles.GetStyle( "cent_white_22", statsTranslator.font ) );


				DrawStatBar( "attack", statsElement, statBarBG, statBarFG, 0, attack, PlayerCharSettings.maxValue, statsTranslator );
				DrawStatBar( "defence", statsElement, statBarBG, statBarFG, 1, defence, PlayerCharSettings.maxValue, statsTranslator );
				DrawStatBar( "speed", statsElement, statBarBG, statBarFG, 2, speed, PlayerCharSettings.maxValue, statsTranslator );						
			
				Rect r = Master2D.Rectangle( characterViewElement );
				Rect backRect = r;
				// The backdrop is half as wide as the view and centered in it: x grows by a
				// quarter of the full width.
				backRect.width *= 0.5f;
				backRect.x += backRect.width * 0.5f;
				GUI.DrawTexture( backRect, backdrop );					

				Rect space = backRect;
				// The pedestal is 1.4 times as wide as the backdrop, shifted left by 0.2 of its
				// width so it stays centered, and sits across the lower 85%-95% of its height.
				space.x -= 0.2f * space.width;
				space.y += 0.85f * space.height;

				space.width *= 1.4f;
				space.height *= 0.1f;

				GUI.DrawTexture( space, pedestal );

				GUI.DrawTexture( r, renderTexture );									

				// Resets the tint so later GUI code is not drawn with this alpha.
				GUI.color = Color.white;
		}
	}

	/// <summary>
	/// Factory method for Turntables. Takes a prefab GO of a Turntable and a character GO.
	/// </summary>
	public static Turntable CreateTurntable( GameObject prefab, GameObject character )
	{
		GameObject ttgo = (GameObject)Instantiate( prefab, Vector3.zero, Quaternion.identity );
		Turntable tt = ttgo.GetComponent<Turntable>();
		tt.SetActiveCharacter( character );
		return tt;
	}

	/// <summary>
	/// Factory method for Turntables. Takes a prefab GO of a Turntable, a character GO and a blueprint
	/// whose stats are shown instead of the character's own.
	/// </summary>
	public static Turntable CreateTurntable( GameObject prefab, GameObject character, CharBlueprint blueprint )
	{
		GameObject ttgo = (GameObject)Instantiate( prefab, Vector3.zero, Quaternion.identity );
		Turntable tt = ttgo.GetComponent<Turntable>();
		tt.SetActiveCharacter( character, blueprint );
		return tt;
	}
}
