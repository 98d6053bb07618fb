/*
 * Shows a highscore screen with one panel per available level, laid out side by side and centred,
 * each listing downloaded entries with a thumbnail, rank, first name and score. Start waits for
 * level initialization, reads the levels from the "LevelInfoDict"-tagged object, launches
 * DownloadHighscores, and builds styles and 1x1 textures. It then waits for the translator and
 * external images before enabling OnGUI and fading in. DownloadHighscores requests each level's
 * table in turn and stores it by level id; OnGUI shows a loading label for any level whose id is
 * not yet in scores. Each level's thumbnails load in their own coroutine.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// One row of a table, pairing a player with a score.
/// </summary>
public struct HighscoreEntry
{
    public Person person;
    public int score;

    public HighscoreEntry(Person p, int s)
    {
        person = p;
        score = s;
    }
}

public class Highscores : MonoBehaviour
{
    protected bool loaded;
    protected Translator translator;
    private Texture2D entryTexture, shadeTexture;
    private Font font;

    protected List<LevelInfo> levels = new List<LevelInfo>();
    /// <summary>
    /// A key exists only once that level's request has finished; its list may be empty or null, and
    /// the panel then shows just its header.
    /// </summary>
    protected Dictionary<int, List<HighscoreEntry>> scores = new Dictionary<int, List<HighscoreEntry>>();

    private Vector2[] outlineOffsets;
    private Color outlineColor;

    private GUIContent buttonText;
    private GUIStyle titleStyle, headerStyle, detailStyle, nameStyle;

    /// <summary>
    /// Pixel gap between neighbouring panels; it is also subtracted once from the total width, so
    /// the right edge has no trailing gap.
    /// </summary>
    public float panelSpacing = 20;

    IEnumerator Start()
    {
        // Stays disabled until fonts and external images are ready.
        enabled = false;
        FaderOnGUI.Maxxed();
        this.translator = Languages.GetTranslator("localization");
        yield return LevelInitialization.WaitUntilReady();
        
        GameObject go = GameObject.FindGameObjectWithTag("LevelInfoDict");
        this.levels = go.GetComponent<LevelInfoDict>().GetAvailableLevels();

        // Started before the translator wait, so the downloads overlap the remaining setup.
        StartCoroutine(DownloadHighscores());
        
        // this.font is still unset here, because it is assigned only after WaitForTranslator; the
        // styles take it then.
        titleStyle = GUIStyles.GetStyle("screen_title", this.font);

        // Copied so that the padding and wrap changes do not alter the shared style.
        headerStyle = new GUIStyle(GUIStyles.GetStyle("cent_white_16", this.font));
        headerStyle.padding.left = 6;
        headerStyle.padding.right = 6;
        headerStyle.wordWrap = true;

        detailStyle = new GUIStyle(GUIStyles.GetStyle("cent_white_16", this.font));
        detailStyle.fontSize = 13;
        detailStyle.alignment = TextAnchor.MiddleCenter;

        nameStyle = new GUIStyle(detailStyle);
        nameStyle.alignment = TextAnchor.MiddleLeft;
        nameStyle.padding.left = 4;

        // 1x1 textures stretched to any rectangle: white at 8% alpha behind each cell, and black
        // at 50% alpha to dim the backdrop.
        entryTexture = new Texture2D(1, 1, TextureFormat.ARGB32, false);
        entryTexture.SetPixels(new Color[] { new Color(1f, 1f, 1f, 8f / 100f) });
        entryTexture.Apply();

        shadeTexture = new Texture2D(1, 1, TextureFormat.ARGB32, false);
        shadeTexture.SetPixels(new Color[] { new Color(0f, 0f, 0f, 0.5f) });
        shadeTexture.Apply();

        yield return Languages.WaitForTranslator();
        this.font = this.translator.font;
        titleStyle.font = headerStyle.font = detailStyle.font = nameStyle.font = this.font;

        yield return ExternalImages.WaitUntilReady();

        enabled = true;
        FaderOnGUI.FadeIn(0.5f);
    }

    /// <summary>
    /// Worked centring example: 3 levels, panel width 200 and spacing 20 give panelWidth 220 and
    /// totalWidth 640; on a 1280 wide screen with the panel rectangle at x 100, the offset is
    /// (1280-640)/2-100 = 220, so the first panel starts at 320.
    /// </summary>
    void OnGUI()
    {
        DrawBackground();

        // draw title
        Master2D.TextWithDropShadow("SCORE_TITLE", translator.Translate("highscores"), titleStyle, Color.black, new Vector2(2, 2));

        // draw back button
        if (ButtonManager.Button("SCORE_BACKBUTTON", new GUIContent(this.translator.Translate("back"))))
        {
            SceneLoader.FadeAndLoadScene("_Menu_Main");
        }

        Rect scorePanelRect = Master2D.Rectangle("SCORE_PANEL");
        Rect scoreHeaderRect = Master2D.Rectangle("SCORE_HEADER");
        Rect scoreRankRect = Master2D.Rectangle("SCORE_RANK");
        Rect scoreThumbRect = Master2D.Rectangle("SCORE_THUMB");
        Rect scoreNameRect = Master2D.Rectangle("SCORE_NAME");
        Rect scoreScoreRect = Master2D.Rectangle("SCORE_SCORE");

        // calculate width of one panel
        float panelWidth = scorePanelRect.width + this.panelSpacing;

        // save original y pos & height of one row
        float backupY = scoreRankRect.y;
        // Row pitch is the rank cell height plus a 2 pixel gap between rows.
        float entryHeight = scoreRankRect.height + 2;

        int numPanels = levels.Count;
        float totalWidth = numPanels * panelWidth - this.panelSpacing;
        float centeringOffsetX = (Screen.width - totalWidth) * 0.5f - scorePanelRect.x;

        scorePanelRect.x += centeringOffsetX;
        scoreThumbRect.x += centeringOffsetX;
        scoreHeaderRect.x += centeringOffsetX;
        scoreNameRect.x += centeringOffsetX;
        scoreRankRect.x += centeringOffsetX;
        scoreScoreRect.x += centeringOffsetX;

        foreach (LevelInfo info in levels)
        {
            // draw panel
            GUI.DrawTexture(scorePanelRect, Master2D.Content("SCORE_PANEL").image, ScaleMode.StretchToFill);

            // draw header
            GUI.Label(scoreHeaderRect, translator.Translate(info.scene), headerStyle);

            // draw all entries
            List<HighscoreEntry> scoreTable;
            // Only key presence is checked, so the loading label stays until that level's request
            // has finished.
            if (scores.ContainsKey(info.id))
            {
                scoreTable = scores[info.id];

                if (scoreTable != null && scoreTable.Count > 0)
                {
                    for (int i = 0; i < scoreTable.Count; i++)
                    {
                        HighscoreEntry entry = scoreTable[i];

                        // background
                        GUI.DrawTexture(scoreRankRect, entryTexture);
                        GUI.DrawTexture(scoreThumbRect, entryTexture);
                        GUI.DrawTexture(scoreNameRect, entryTexture);
                        GUI.DrawTexture(scoreScoreRect, entryTexture);

                        // thumbnail
                        float borderWidth = 1;
                        // Insets the picture by 1 pixel on every side so the entry background
                        // shows as a border.
                        Rect r = scoreThumbRect;
                        r.x += borderWidth;
                        r.y += borderWidth;
                        r.width -= 2 * borderWidth;
                        r.height -= 2 * borderWidth;
                        GUI.DrawTexture(r, entry.person.picture);

                        // rank
                        GUI.Label(scoreRankRect, translator.Translate((i + 1).ToString()), detailStyle);

                        // name
                        GUI.Label(scoreNameRect, entry.person.firstName, nameStyle);

                        // score
                        GUI.Label(scoreScoreRect, entry.score.ToString(), detailStyle);

                        // set Y for next entry
                        scoreRankRect.y += entryHeight;
                        scoreThumbRect.y += entryHeight;
                        scoreNameRect.y += entryHeight;
                        scoreScoreRect.y += entryHeight;
                    }
                }
            }
            else
            {
                GUI.Label(scorePanelRect, translator.Translate("loading"), headerStyle);
            }

            // reset Y
            scoreRankRect.y = backupY;
            scoreThumbRect.y = backupY;
            scoreNameRect.y = backupY;
            scoreScoreRect.y = backupY;

            // move to next panel
            scorePanelRect.x += panelWidth;
            scoreHeaderRect.x += panelWidth;
            scoreRankRect.x += panelWidth;
            scoreThumbRect.x += panelWidth;
            scoreNameRect.x += panelWidth;
            scoreScoreRect.x += panelWidth;
        }
    }

    /// <summary>
    /// Each image is drawn only if ExternalImages returned one; the shade is drawn last over the
    /// backdrop rectangle to dim everything beneath.
    /// </summary>
    private void DrawBackground()
    {
        Texture2D tex = ExternalImages.GetImage("main_bg");
        if (tex != null)
            GUI.DrawTexture(Master2D.Rectangle("SCORE_BACKDROP"), tex, ScaleMode.ScaleAndCrop);

        tex = ExternalImages.GetImage("main_robot");
        if (tex != null)
            GUI.DrawTexture(Master2D.Rectangle("SCORE_ROBOT"), tex);

        tex = ExternalImages.GetImage("main_girls");
        if (tex != null)
            GUI.DrawTexture(Master2D.Rectangle("SCORE_GIRLS"), tex);

        tex = ExternalImages.GetImage("logo_main");
        if (tex != null)
            GUI.DrawTexture(Master2D.Rectangle("SCORE_LOGO"), tex);

        GUI.DrawTexture(Master2D.Rectangle("SCORE_BACKDROP"), shadeTexture);
    }

    /// <summary>
    /// Fetches up to 10 entries per level, one request at a time. Remove comes before Add because
    /// Dictionary.Add throws on a key that already exists, as with two levels sharing an id.
    /// </summary>
    IEnumerator DownloadHighscores()
    {
        scores.Clear();

        foreach (LevelInfo info in levels)
        {
            HighscoreRequest req = new HighscoreRequest(info.id, 10);
            yield return req.Start();

            List<HighscoreEntry> table = req.result;

            if (scores.ContainsKey(info.id))
            {
                scores.Remove(info.id);
            }

            scores.Add(info.id, table);

            // Not awaited, so the next level's request starts while these pictures load.
            StartCoroutine(DownloadThumbnails(req.users));
        }
    }

    /// <summary>
    /// Loads pictures one after another; OnGUI meanwhile draws whatever each person's picture field
    /// holds.
    /// </summary>
    IEnumerator DownloadThumbnails(List<Person> persons)
    {
        if (persons.Count > 0)
        {
            foreach (Person p in persons)
            {
                yield return p.LoadPicture();
            }
        }
    }
}
