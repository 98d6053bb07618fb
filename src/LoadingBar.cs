/*
 * Shows a loading bar for a streaming level. Create makes a host object, Initialize stores the
 * textures and scene name, and drawing starts half a second later, with the fill taken from the
 * level's stream progress.
 */
using UnityEngine;
using System.Collections;

public class LoadingBar : MonoBehaviour {

    Texture2D texBG;               
        
    Texture2D texFG;                  

    string scene = string.Empty;

    public void Initialize (string s, Texture2D bg, Texture2D fg) {
        texBG = bg;
        texFG = fg;
        scene = s;
        StartCoroutine("BarImpl");
    }

    /// <summary>
    /// Keeps OnGUI from running until BarImpl enables the component; Awake runs inside
    /// AddComponent, before Initialize.
    /// </summary>
    void Awake () {
        enabled = false;
    }

    IEnumerator BarImpl () {
        yield return new WaitForSeconds (0.5F);
        enabled = true;
    }

    void OnGUI () {
        GUI.depth = -1001;
        float width = Screen.width * 0.3F;
        float height = 14;
        // A 1000x600 screen gives a 300x14 bar at x 350, y 439.5.
        Rect pos = new Rect ((Screen.width - width) * 0.5F,( Screen.height - height) * 0.75F,width,height);
        GUI.color = Color.gray;
        GUI.DrawTexture (pos, texBG);
        GUI.color = Color.white;
        
        Utils.SimpleStatBar (pos,texFG,Application.GetStreamProgressForLevel (scene),Utils.DrainDirection.left);
        
    }

    public static LoadingBar Create (string scene, Texture2D bg, Texture2D fg) {
        GameObject go = new GameObject ("LoadingBar");
        LoadingBar lb = go.AddComponent<LoadingBar> ();
        lb.Initialize (scene, bg, fg);
        return lb;
    }

}
