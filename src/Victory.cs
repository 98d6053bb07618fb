/*
 * Runs the end-of-level sequence once the last wave is completed. Start waits for the level,
 * caches the camera, HUD, wave, player and scoring components by tag, and registers this object
 * for wave updates. PlayVictory then scores the win, locks the player, grants achievement bonuses,
 * moves the player to the exit behind a white fade, and pans the camera. FadeOutAndExit finally
 * loads the end scene.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;


public class Victory : MonoBehaviour {

    private WaveManager waves;
    private HUD hud;
    private PlayerControl player;
    private CameraControl ctrl;
    private ObjectFading objFader;
    private Scoring scoring;
    public Transform exitPositionA;
    public Transform exitPositionB;
    public CameraPanToTarget pan;

    private List<GameObject> ragdolls;
    public float moveTime = 5.0f;
    public float fadeAfterSeconds = 3.5f;

    private IEnumerator Start() {
        yield return LevelInitialization.WaitUntilReady();

        /* setup defaults */
        ctrl = GameObject.FindWithTag("CameraSystem").GetComponent<CameraControl>();
        objFader = GameObject.FindWithTag("CameraSystem").GetComponent<ObjectFading>();
        hud = GameObject.FindWithTag("HUD").GetComponent<HUD>();
        waves = GameObject.FindWithTag("WaveManager").GetComponent<WaveManager>();
        player = GameObject.FindWithTag("Player").GetComponent<PlayerControl>();
        scoring = GameObject.FindWithTag("Scoring").GetComponent<Scoring>();

        // These lookups throw if any tagged object is missing. They must finish before PlayVictory
        // runs, because it uses every cached field.
        waves.SubscribeToWaveUpdates(gameObject);
    }

    private void OnWaveStarted(WaveManager.WaveInformation wave) {
    }

    private void OnWaveCompleted(WaveManager.WaveInformation wave) {
        // Only the final wave counts. For example, wave 5 of 5 starts the sequence, while wave 4
        // of 5 does not.
        if(wave.number == wave.total) {
            StartCoroutine("PlayVictory");
        }
    }

    private IEnumerator FadeOutAndExit(float wait) {
        yield return new WaitForSeconds(wait);
        
        // Sets the fader to transparent white before the scene loader takes over.
        Fader.color = new Color(1, 1, 1, 0);
        Music.Destroy();
        
        // A running challenge leads to the challenge results menu; any other match leads to the
        // match results menu.
        if(GameSession.activeChallenge != null) {
            SceneLoader.FadeAndLoadSceneNoGUI("_Menu_EndChallenge", 3);
        }
        else {
            SceneLoader.FadeAndLoadSceneNoGUI("_Menu_EndMatch", 3);
        }
    }

    private IEnumerator PlayVictory() {
        Scoring.Type dv = new Scoring.Type(
                            Scoring.Classification.victory,
                            Scoring.EnemyType.player, 
                            Scoring.MoveType.explosion,
                            0);

        scoring.ScoreEvent(dv); 

        hud.Notify("victory", 12.0f);

        // Control is removed before any waiting, so the player cannot act during the celebration.
        player.allowControl = false;

        // award bonus points for completed achievements
        GameObject achieGo = GameObject.FindWithTag("Achievements");
        // Bonus points for completed achievements are added and saved only when an Achievements
        // object exists; otherwise nothing is saved here.
        if(achieGo) {
            Achievements achies = achieGo.GetComponent<Achievements>();
            foreach(Achievement ach in achies.achievements) {
                if(ach.completed) {
                    PlayerCharSettings.AddLevelPoints(ach.bonusPoints);
                }
            }
            GameSession.Save();
        }

        // Leaves 4 seconds for the victory notice before the screen goes white.
        yield return new WaitForSeconds(4);

        // Cross-fade to white
        yield return Fader.FadeOut(1.0f);

        GameObject mo = GameObject.FindWithTag("Music");
        if(mo != null) {
            Music m = mo.GetComponent<Music>();
            if(m != null) {
                m.FadeAllTracks(0, 2);
            }
        }

        // Stopping the player's coroutines and disabling it keeps the teleport from being
        // overridden by running movement code.
        player.StopAllCoroutines();
        player.enabled = false;
        player.transform.position = exitPositionA.position;
        player.transform.forward = exitPositionB.position - exitPositionA.position;

        // remove nearby ragdolls
        GameObject[] otherRagdolls = GameObject.FindGameObjectsWithTag("Ragdoll");
        // Distance is measured after the move, so only ragdolls within 5 units of the exit point
        // are removed, while the screen is still white.
        foreach(GameObject or in otherRagdolls) {
            float distToPlayer = Vector3.Distance(or.transform.position, player.transform.position);
            if(distToPlayer < 5.0f) {
                Utils.SafeDestroy(or.gameObject);
            }
        }

        // The pan lasts moveTime seconds, 5 by default.
        pan.tweenTime = moveTime;
        ctrl.HardSwitchTo(pan);

        // Cross-fade back out of white
        yield return Fader.FadeIn(1.0f);
        objFader.Clear();

        // Waits fadeAfterSeconds, 3.5 by default, after fading back in before leaving the level.
        StartCoroutine("FadeOutAndExit", fadeAfterSeconds);
    }
}
