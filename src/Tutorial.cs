/*
 * Runs a one-time guided sequence as a coroutine: each step shows a message with a sound through
 * the UI, then waits on a timer or on a game condition before moving on. The steering steps wait
 * for the plane's roll to pass -2 and then 2 degrees. The archetype steps spawn a baby and then
 * two bros on random free seats through PlaneGrid.AddEntity. The points step keeps one checkpoint
 * ahead of the plane until the game's checkpoint count changes, and the sequence ends by enabling
 * all checkpoints and clearing ui.tutorial.
 */
using System.Collections;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class Tutorial : MonoBehaviour
{
    private UI ui;
    public GameObject theCheckpoint, allCheckpoints;
    public AudioClip sndNext;
    public float TimeDelay = 10;
    public float ShortTimeDelay = 2;
    private void Info(string title, string desc = null, Sprite sprite = null)
    {
        ui.Play(sndNext, 0.24f);
        ui.Info(title, desc, sprite);
    }
    private void OnDestroy()
    {
        ui.tutorial = null;
    }
    IEnumerator Start()
    {
        ui = Game.instance.ui;

        var plane = Game.instance.plane;

        Info("Welcome to Quartz Airlines", "Our planes rely entirely on karma magic to operate.\nYour job is managing passenger moods to control it.", null);
        yield return new WaitForSeconds(TimeDelay);
        
        // turn left
        Info("Steering left", "The black seats are used to steer left. Try DRAGGING some passengers' NEGATIVITY to that area.", null);

        // A short pause first, so the message can be read before the roll condition can end the
        // step.
        yield return new WaitForSeconds(ShortTimeDelay);

        yield return new WaitUntil(() => plane.rollAngle < -2);

        // right
        Info("Steering right", "Great! now steer right with red seats. Cyan and magenta seats change altitude.", null);

        yield return new WaitForSeconds(ShortTimeDelay);

        yield return new WaitUntil(() => plane.rollAngle > 2);

        // baby
        Info("Archetypes", "Let me add you a baby, which cries for a while. These archetypical passengers have special behaviors.", null);

        var grid = FindObjectOfType<PlaneGrid>();
        // Random ordering followed by First picks one free, usable seat; First throws if no such
        // seat exists.
        Seat babySeat = grid.map.OfType<Seat>().Where(s => s && s.usable && s.entity == null).OrderBy(x => UnityEngine.Random.value).First();
        grid.AddEntity(GameObject.Instantiate(grid.prefabEntBaby), babySeat);

        yield return new WaitForSeconds(TimeDelay);

        // collect
        Info("Points", "Collect the 'flying magenta squares' for points. Let me add one for you.", null);

        var currPoints = Game.instance.checkpoints;

        // Starts far away; the loop below moves it ahead whenever it is more than 5 units behind
        // the plane or more than 150 ahead.
        theCheckpoint.transform.position = Vector3.one * 1000;
        while (Game.instance.checkpoints == currPoints)
        {
            var forwardDistance = Vector3.Dot(theCheckpoint.transform.position - plane.transform.position, plane.transform.forward);
            if (forwardDistance < -5 || forwardDistance > 150)
            {
                // Places it 100 units ahead along the plane's level heading and 5 units to its
                // right, so the plane's pitch and roll do not tilt the placement.
                theCheckpoint.transform.position = plane.transform.position +
                        (Vector3.ProjectOnPlane(plane.transform.forward, Vector3.up).normalized * 100) +
                        (Vector3.ProjectOnPlane(plane.transform.right, Vector3.up).normalized * 5);
            }
            yield return null;
        }

        // bro
        Info("Archetypes", "'Bros' tend to be a annoyance. Keep them separated (or join them for chaotic steering!)", null);

        // Takes two seats from a shuffled list of free, usable seats, or fewer if fewer are free.
        var broSeats = grid.map.OfType<Seat>().Where(s => s && s.usable && s.entity == null).OrderBy(x => UnityEngine.Random.value).Take(2);
        foreach (var broSeat in broSeats)
        {
            grid.AddEntity(GameObject.Instantiate(grid.prefabEntBro), broSeat);
        }

        yield return new WaitForSeconds(TimeDelay);

        allCheckpoints.SetActive(true);
        Info("Good luck!", string.Empty, null);
        yield return new WaitForSeconds(TimeDelay);

        yield return null;

        ui.tutorial = null;
    }
    void Update()
    {
    }
}
