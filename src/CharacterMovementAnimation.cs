/*
 * Chooses character animations from how far the transform moved in local space since the previous
 * frame. A coroutine started in Start runs every frame and sorts that speed into idle, walk or run
 * against two thresholds, then cross-fades the matching clip. While the character is off the
 * ground it plays a jump-up or fall-down clip based on vertical motion, but only if both are
 * named. runningAnimation holds the clip last started so repeats are ignored. Forget(n) suspends
 * the choice for n enabled frames while position tracking goes on.
 */
using UnityEngine;
using System.Collections;

public class CharacterMovementAnimation : MonoBehaviour
{
    public string walkAnimation, runAnimation, idleAnimation;
    public string jumpUp, fallDown;

    public float idleThreshold = 0.1f;
    public float walkThreshold = 2.0f;

    protected ManagedClip snd_move;
    protected AudioSource sndsrc_move;

    private Character character;

    internal enum JumpDirection
    {
        none,
        up,
        down
    }

    public enum SpeedType
    {
        none,
        idle,
        walk,
        run
    }

    private JumpDirection jumpDir;
    private Vector3 prevPos;
    private SpeedType runningAnimation;
    private SpeedType current = SpeedType.idle;
    private bool hasJump;
    /// <summary>
    /// Frames left to skip the animation choice; set by Forget and counted down only while enabled.
    /// </summary>
    private int forget;

    public SpeedType currentAnimation
    {
        get
        {
            return current;
        }
    }


    private void Start()
    {
        character = GetComponentInChildren<Character>();
        prevPos = transform.localPosition;

        character.animation.CrossFade(idleAnimation, character.properties.GetFadeInTime(idleAnimation));
        StartCoroutine("CheckState");

        // Jump clips are used only when both names are set; otherwise airborne frames leave the
        // current clip alone.
        hasJump = !string.IsNullOrEmpty(jumpUp) && !string.IsNullOrEmpty(fallDown);
    }


    /// <summary>
    /// Returns the per-frame displacement and moves prevPos forward. It runs on every enabled
    /// frame, even while forgetting, so the first frame afterwards sees a single frame's movement.
    /// </summary>
    private Vector3 VelocityVector()
    {
        Vector3 pos = transform.localPosition;
        Vector3 delta = pos - prevPos;
        prevPos = pos;
        return delta;
    }


    private SpeedType FindSpeed(Vector3 velocity)
    {
        // Converts displacement to units per second; e.g. 0.05 moved in a 0.02 s frame is 2.5, at
        // or above walkThreshold 2, so run.
        float speed = velocity.magnitude / Time.deltaTime;

        if (speed < idleThreshold) {
            return SpeedType.idle;
        }

        if (speed < walkThreshold) {
            return SpeedType.walk;
        }

        return SpeedType.run;
    }


    private void SetJumpDir(JumpDirection dir)
    {
        // Repeated calls with the same direction do nothing, so a held jump or fall clip is not
        // restarted each frame.
        if (dir == jumpDir) {
            return;
        }

        if (dir == JumpDirection.up) {
            character.animation.CrossFade(jumpUp, character.properties.GetFadeInTime(jumpUp));
        }
        else if (dir == JumpDirection.down) {
            character.animation.CrossFade(fallDown, character.properties.GetFadeInTime(fallDown));
        }
        else if (jumpDir == JumpDirection.up) {
            character.animation.Blend(jumpUp, 0.0f, character.properties.GetFadeInTime(jumpUp));
        }
        else {
            character.animation.Blend(fallDown, 0.0f, character.properties.GetFadeInTime(fallDown));
        }

        jumpDir = dir;
    }


    private void SwitchTo(SpeedType t)
    {
        // Since CheckState resets runningAnimation to none while disabled, the first call after
        // re-enabling always cross-fades again.
        if (t == runningAnimation) {
            return;
        }

        switch (t) {
            case SpeedType.walk:
                character.animation.CrossFade(walkAnimation, character.properties.GetFadeInTime(walkAnimation));
                break;
            case SpeedType.run:
                character.animation.CrossFade(runAnimation, character.properties.GetFadeInTime(runAnimation));
                break;
            case SpeedType.idle:
                character.animation.CrossFade(idleAnimation, character.properties.GetFadeInTime(idleAnimation));
                break;
        }

        runningAnimation = t;
    }


    private IEnumerator CheckState()
    {
        while (true) {
            if (enabled) {
                Vector3 velocity = VelocityVector();

                if (forget == 0) {
                    SpeedType speed = FindSpeed(velocity);

                    if (character.grounded) {
                        // On the ground, walk and run switch at once, but idle switches only when
                        // the previous frame was idle too. A single slow frame between moving
                        // frames therefore does not drop to idle.
                        if (speed == SpeedType.walk || speed == SpeedType.run) {
                            SwitchTo(speed);
                        }
                        else if (current == SpeedType.idle) {
                            SwitchTo(speed);
                        }

                        SetJumpDir(JumpDirection.none);
                    }
                    else if (hasJump) {
                        // Uses local vertical displacement: positive means rising, zero or
                        // negative picks the fall clip.
                        if (velocity.y > 0.0f) {
                            SetJumpDir(JumpDirection.up);
                        }
                        else {
                            SetJumpDir(JumpDirection.down);
                        }
                    }

                    // current records this frame's speed even while airborne, and feeds the
                    // two-frame idle rule above.
                    current = speed;
                }

                if (forget > 0) {
                    --forget;
                }
            }
            else {
                // Clearing this forces SwitchTo to restart a clip once the component is enabled
                // again.
                runningAnimation = SpeedType.none;
            }

            yield return null;
        }
    }


    public void Forget(int frames)
    {
        forget = frames;
    }
}
