/*
 * Directs the level camera. Start registers the shaker, clears CameraControl's start script and
 * disables this component until LevelInitialization is ready. It then binds the player, hides the
 * help screen and launches CheckKey and PlayIntroSequence together. The intro plays each pan in
 * turn with fades until any key sets interruptPans; control then passes to mainScript and the
 * player may move. Special moves swap to specialMoveScript with the monochrome effect, by hard cut
 * or cross-fade.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class CameraDirector : MonoBehaviour {
    public List<CameraPanToTarget>  introPans;
    public CameraScript             mainScript;
    public CameraCharacterAnimated  specialMoveScript;
    public MonochromeEffect         monochrome;

    CameraControl                   control;
    CharacterStats                  playerStats;
    PlayerControl                   player;
    HelpScreen                      helpScreen;

    public float fadeInTime {
        get { return monochrome.fadeInTime; }
    }

    bool interruptPans;
    public bool sendStartEventAfterPans;

    public bool fadeBetweenShots = true;

    public float fadeTime = 0.5f;

    IEnumerator Start() {
        Fader.Maxxed();

        control = GetComponent<CameraControl>();
        control.AddAdditiveCamera(GetComponent<CameraShaker>());
        // With no start script, the intro sequence alone chooses the first camera.
        control.startScript = null;

        enabled = false;
        yield return LevelInitialization.WaitUntilReady();
        enabled = true;

        player = GameObject.FindWithTag("Player").GetComponent<PlayerControl>();

        // Assigns by field name, so mainScript's concrete type needs no reference here.
        Utils.TrySetField("player", mainScript, player.targetBone);

        playerStats = player.GetComponent<CharacterStats>();
        // Death messages for the player are handled by OnCharacterDied.
        playerStats.SubscribeToDeathMessages(gameObject);

        helpScreen = GameObject.FindWithTag("HelpScreen").GetComponent<HelpScreen>();
        helpScreen.Disable();

        StartCoroutine("CheckKey");

        StartCoroutine("PlayIntroSequence");
    }

    IEnumerator PlayIntroSequence() {
        player.allowControl = false;

        foreach (CameraPanToTarget pan in introPans) {
            control.HardSwitchTo(pan);

            // The fade-in is not waited on, so it runs while the pan plays.
            Fader.FadeIn(fadeTime);
            while (pan.playing && !interruptPans) {
                yield return null;
            }

            control.HardSwitchTo(null);

            // The fade-out also runs for an interrupted pan, before the loop exits.
            if (fadeBetweenShots) {
                yield return Fader.FadeOut(fadeTime);
            }

            if (interruptPans) {
                break;
            }
        }

        control.HardSwitchTo(mainScript);

        Fader.FadeIn(fadeTime);

        player.allowControl = true;

        if (helpScreen != null) {
            helpScreen.Enable();
        }

        if (sendStartEventAfterPans) {
            GameObject.FindWithTag("Scoring").GetComponent<Scoring>().ScoreEvent(new Scoring.Type(Scoring.Classification.start, Scoring.EnemyType.player, Scoring.MoveType.explosion, 0));
        }
    }

    IEnumerator CheckKey() {
        while (!Input.anyKey) {
            yield return null;
        }

        interruptPans = true;
    }

    void OnCharacterDied(CharacterStats stats) {
        // Pulls the camera in after a death: the close offset is quartered, so a length of 8
        // becomes 2, and the far offset is made the same.
        GetComponent<CameraSingleAngle>().offsetClose *= 0.25f;
        GetComponent<CameraSingleAngle>().offsetFar = GetComponent<CameraSingleAngle>().offsetClose;
    }

    public void StartSpecialMove(Transform cameraNode, Transform targetNode, bool fadeToEffect) {
        specialMoveScript.cameraNode = cameraNode;
        specialMoveScript.targetNode = targetNode;

        monochrome.showEffect = true;
        if (fadeToEffect) {
            control.HardSwitchTo(null);
            // Cuts to no script first, then cross-fades into the special camera over three times
            // the monochrome fade-in time; EndSpecialMove fades back in half that time.
            control.CrossFadeTo(specialMoveScript, fadeInTime * 3);
        } else {
            control.HardSwitchTo(specialMoveScript);
        }
    }

    public void EndSpecialMove(bool fadeToEffect) {
        if (fadeToEffect) {
            control.CrossFadeTo(mainScript, fadeInTime * 0.5f);
        } else {
            control.HardSwitchTo(mainScript);
        }
        monochrome.showEffect = false;
    }
}
