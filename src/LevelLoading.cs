/*
 * Runs the loading screen shown before a level scene. Start waits for the translator and level
 * initialization, finds the CharPrefabDict, and sets ready. Either StartLoading overload stores
 * the target scene and starts Run, which waits for ready, switches the selection screen off,
 * builds the two challenge turntables if a challenge is active, then drives progress from the
 * streaming progress until the scene can be loaded, followed by a one-second timer. OnGUI draws
 * the background, progress bar and versus panel. Once loadingFinished is set, it triggers the
 * scene fade and music shutdown exactly once.
 */
using UnityEngine;
using System.Collections;

public class LevelLoading : MonoBehaviour
{
    public Texture2D progressBarFG;

    private Texture2D backgroundTexture;
    private Translator loadTranslator;
    private bool showGUI;

    private bool loadingFinished;
    private bool completed;
    public GameObject leftTurntablePrefab;
    public GameObject rightTurntablePrefab;
    private bool dualTT;
    private float progress = 0f;
    public SelectionScreen selection;

    private PlayerSelect[] players;

    private string sceneToLoad;

    /// <summary>
    /// Static, so they keep their values after the next scene is loaded; only the LevelInfo
    /// overload sets levelInfo, and the string overload leaves the previous value.
    /// </summary>
    public static GameObject playerPrefab;
    public static LevelInfo levelInfo;
    /// <summary>
    /// Set by Start; Run waits on it because StartLoading may be called before the dictionary is
    /// found.
    /// </summary>
    private bool ready = false;
    private CharPrefabDict charDictionary;

    IEnumerator Start()
    {
        this.loadTranslator = Languages.GetTranslator("localization");
        yield return Languages.WaitForTranslator();

        yield return LevelInitialization.WaitUntilReady();

        this.charDictionary = GameObject.FindWithTag("CharPrefabDict").GetComponent<CharPrefabDict>();

        this.ready = true;
    }

    public void StartLoading(string scene, Texture2D bgTexture, PlayerSelect[] pls)
    {
        this.players = pls;
        this.backgroundTexture = bgTexture;
        this.sceneToLoad = scene;
        StartCoroutine("Run");
    }

    public void StartLoading(LevelInfo lvlInfo, PlayerSelect[] pls)
    {
        this.players = pls;
        this.backgroundTexture = lvlInfo.background;
        this.sceneToLoad = lvlInfo.scene;
        LevelLoading.levelInfo = lvlInfo;
        StartCoroutine("Run");
    }

    /// <summary>
    /// Progress first follows Unity's streaming progress for the scene, then the timer's progress,
    /// and it ends pinned at 1.
    /// </summary>
    IEnumerator Run()
    {
        while (!this.ready)
            yield return null;

        this.selection.SwitchOff();
        this.showGUI = true;

        if (GameSession.activeChallenge != null)
        {
            CreateChallengeTurntables();
        }

        Timer t = new Timer(1f);

        while (!Application.CanStreamedLevelBeLoaded(this.sceneToLoad))
        {
            progress = Application.GetStreamProgressForLevel(this.sceneToLoad);
            yield return null;
        }

        while (t)
        {
            progress = t.progress;
            yield return null;
        }

        progress = 1f;
        this.loadingFinished = true;
    }

    /// <summary>
    /// Creates the right turntable from the player's selection whose character nameKey matches
    /// PlayerCharSettings.characterName, and the left turntable from the challenge character's
    /// prefab looked up by id. dualTT then turns on the versus panel.
    /// </summary>
    private void CreateChallengeTurntables()
    {
        foreach (PlayerSelect ps in this.players)
        {
            if (PlayerCharSettings.characterName == ps.prefab.GetComponent<CharacterInformation>().nameKey)
            {
                Turntable.CreateTurntable(rightTurntablePrefab, ps.prefab);

            }
        }

        Turntable.CreateTurntable(leftTurntablePrefab, this.charDictionary.GetPrefab(GameSession.activeChallenge.character.id), GameSession.activeChallenge.character);
        dualTT = true;
    }

    void OnGUI()
    {
        // Depth 10 puts this GUI behind GUI with a lower depth.
        GUI.depth = 10;

        if (showGUI)
        {
            // background
            GUI.DrawTexture(Master2D.Rectangle("BACKGROUND"), backgroundTexture, ScaleMode.ScaleAndCrop);

            // logo
            Texture2D logo = ExternalImages.GetImage("logo_main");
            if (logo)
            {
                GUI.DrawTexture(Master2D.Rectangle("LOGO"), logo);
            }

            // progress bar
            Master2D.Image("PROGBAR");
            Master2D.Image("PROGBAR_BG");
            Utils.SimpleStatBar(Master2D.Rectangle("PROGBAR_BG"), progressBarFG, progress, Utils.DrainDirection.left);

            GUIStyle tipStyle = GUIStyles.GetStyle("cent_white_16", loadTranslator.font);
            Master2D.TextWithOutline(Master2D.Rectangle("LOAD_TEXT"), loadTranslator.Translate("loading"), tipStyle);

            // challenge display
            if (dualTT)
            {
                Master2D.Image("VERSUS");
                GUI.Label(Master2D.Rectangle("VERSUS"), loadTranslator.Translate("versus"), GUIStyles.GetStyle("cent_grey_22", loadTranslator.font));

                GUIStyle someStyle = GUIStyles.GetStyle("cent_white_16", loadTranslator.font);
                string scoreText = loadTranslator.Translate("score");
                GUIStyle scoreNameStyle = GUIStyles.GetStyle("cent_yellow_20", loadTranslator.font);

                // left
                GUI.DrawTexture(Master2D.Rectangle("CHARACTER_PICTURE_LEFT"), GameSession.activeChallenge.challenger.picture);
                Master2D.TextWithOutline(Master2D.Rectangle("CHARACTER_NAME_LEFT"), GameSession.activeChallenge.challenger.firstName, someStyle);
                Master2D.TextWithOutline(Master2D.Rectangle("CHARACTER_SCORE_LEFT"), scoreText, someStyle);
                Master2D.TextWithOutline(Master2D.Rectangle("CHARACTER_SCORE_NUMBER_LEFT"), GameSession.activeChallenge.score.ToString(), scoreNameStyle);

                // right
                GUI.DrawTexture(Master2D.Rectangle("CHARACTER_PICTURE_RIGHT"), GameSession.user.picture);
                Master2D.TextWithOutline(Master2D.Rectangle("CHARACTER_NAME_RIGHT"), GameSession.user.firstName, someStyle);
                Master2D.TextWithOutline(Master2D.Rectangle("CHARACTER_SCORE_RIGHT"), scoreText, someStyle);
                Master2D.TextWithOutline(Master2D.Rectangle("CHARACTER_SCORE_NUMBER_RIGHT"), loadTranslator.Translate("unknown"), scoreNameStyle);
            }
        }

        // OnGUI runs several times per frame, so completed makes the scene load and music shutdown
        // happen only once.
        if (loadingFinished && !completed)
        {
            SceneLoader.FadeAndLoadScene(this.sceneToLoad, 0.5f, 0.5f);
            Music.Destroy();
            MenuMusic.FadeOut(0.5f);
            completed = true;
        }
    }
}
