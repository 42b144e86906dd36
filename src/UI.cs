/*
 * Shows the flight readouts, the beat flash and the tutorial text each frame, and plays
 * overlapping one-shot sounds.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class UI : MonoBehaviour
{
    public CanvasGroup beatGroup;
    public Plane plane;
    public Scrollbar barPitch, barRoll;
    public Text lblAltitude, lblAngle;

    public Text lblTitle, lblDescription;
    public Image imgHelp;

    public AudioClip sndCheckpoint, sndBeat;

    public Tutorial tutorial;

    /// <summary>
    /// Null arguments keep the previous text or sprite, so only the fields that are passed change;
    /// an empty string still clears a label.
    /// </summary>
    public void Info(string title, string desc = null, Sprite sprite = null)
    {
        if (title != null)
            lblTitle.text = title;
        if (desc != null)
            lblDescription.text = desc;
        if (sprite != null)
            imgHelp.sprite = sprite;
    }

    IEnumerator WaitSfx(AudioSource asrc)
    {
        yield return new WaitUntil(() => !asrc.isPlaying);
        Destroy(asrc);
    }
    /// <summary>
    /// Each call adds its own AudioSource, so sounds can overlap; WaitSfx removes the source once
    /// it stops playing.
    /// </summary>
    public void Play(AudioClip clip, float volume = 1.0f)
    {
        if (clip == null) return;
        AudioSource asrc = gameObject.AddComponent<AudioSource>();
        asrc.clip = clip;
        asrc.playOnAwake = true;
        asrc.volume = volume;
        asrc.Play();

        StartCoroutine(WaitSfx(asrc));
    }
    void Start()
    {
        tutorial = FindObjectOfType<Tutorial>();
    }

    void Update()
    {
        // Alpha is 1 when beatPeriod equals nextBeatTime and fades to 0 as their difference grows
        // to 0.5; for example, a difference of 0.25 gives 0.5.
        var pct = 1 - Mathf.Clamp01((Game.instance.beatPeriod - Game.instance.nextBeatTime) / 0.5f);

        beatGroup.alpha = pct;

        // Maps a control value of -1 to 0 and 1 to 1 on the scrollbar.
        barRoll.value = plane.steerRoll * 0.5f + 0.5f;
        barPitch.value = plane.steerAltitude * 0.5f + 0.5f;

        lblAltitude.text = "Altitude: " + (plane.transform.position.y * 100).ToString("0.") + "m";
        lblAngle.text = "Roll: " + plane.rollAngle.ToString("0.") + "°";
    }
}
