using System;
using System.Linq;
using UnityEngine;

/// <summary>
/// Starts the game: builds the scene, runs it frame by frame and plays the mouse through the tutorial
/// as a player would, printing what the player sees and hears.
/// </summary>
public static class Program
{
    const float MaxGameTime = 600;
    static string title, description;
    static int beat;

    public static void Main()
    {
        var game = Scene.Build();
        game.OnBeat += b => beat = b;
        float nextMove = 0, end = MaxGameTime;
        do
        {
            Step();
            string step = game.ui.lblTitle.text;
            if ((step == "Steering left" || step == "Steering right") && Time.time >= nextMove)
            {
                // Negativity on black seats steers left, on red ones right.
                DragNegativeOnto(step == "Steering left" ? -1 : 1);
                nextMove = Time.time + 2;
            }
            else if (game.ui.tutorial == null && end == MaxGameTime)
            {
                ShowPassengerInfo();
                end = Time.time + 4 * game.beatPeriod;
            }
        } while (Time.time < end);
    }

    static PlaneGrid Grid => UnityEngine.Object.FindObjectOfType<PlaneGrid>();

    /// <summary>Runs one frame and prints the info panel when it changes, and the HUD on a beat.</summary>
    public static void Step()
    {
        Simulation.Frame();
        var ui = Game.instance.ui;
        if (ui.lblTitle.text != title || ui.lblDescription.text != description)
        {
            title = ui.lblTitle.text;
            description = ui.lblDescription.text;
            Console.WriteLine($"[{Time.time,6:0.00}s] INFO {title}\n          {description?.Replace("\n", "\n          ")}");
        }
        if (beat > 0)
        {
            Console.WriteLine($"[{Time.time,6:0.00}s] beat {beat}: {ui.lblAltitude.text}  {ui.lblAngle.text}  " +
                $"roll bar {ui.barRoll.value:0.00}  pitch bar {ui.barPitch.value:0.00}  flash {ui.beatGroup.alpha:0.00}");
            if (beat % 4 == 1) PrintGrid();
            beat = 0;
        }
    }

    /// <summary>The cabin as the camera shows it, front row on top: each seat's kind (L black, R red,
    /// U cyan, D magenta, A not usable, . plain, blank for the aisle), who sits there (a regular
    /// passenger's mood, B bro, b baby, S salaryman) and its karma label.</summary>
    static void PrintGrid()
    {
        var map = Grid.map;
        for (int z = map.GetLength(1) - 1; z >= 0; z--)
            Console.WriteLine("          " + string.Concat(Enumerable.Range(0, map.GetLength(0)).Select(x => Cell(map[x, z]))));
    }

    static string Cell(Seat seat)
    {
        char kind = seat.hallway ? ' ' : !seat.usable ? 'A' : seat.steer.x < 0 ? 'L' : seat.steer.x > 0 ? 'R'
            : seat.steer.y > 0 ? 'U' : seat.steer.y < 0 ? 'D' : '.';
        var e = seat.entity;
        string who = !e ? "" : e.GetComponent<CharBro>() ? "B" : e.GetComponent<CharBaby>() ? "b"
            : e.GetComponent<CharSalaryman>() ? "S" : e.effectiveMood.ToString("+0;-0");
        return $"{kind}{who,2}{seat.lblNumber.text,3} ";
    }

    static void DragNegativeOnto(int side)
    {
        var seats = Grid.map.Cast<Seat>().ToArray();
        var to = seats.FirstOrDefault(s => s.steer.x == side && s.usable && !s.entity);
        var who = seats.Where(s => s.entity && s.entity.personalityMood < 0 && s.steer.x != side).Select(s => s.entity).FirstOrDefault();
        if (to && who) Drag(who, to);
    }

    static void ShowPassengerInfo()
    {
        var taken = Grid.map.Cast<Seat>().Where(s => s.entity).ToArray();
        Hover(taken[0].entity);
        Drag(taken[0].entity, taken[1]);
    }

    public static void Hover(Entity who) => Mouse(who.transform.position, false);

    /// <summary>Presses over the passenger, carries it over the seat and lets go there.</summary>
    public static void Drag(Entity who, Seat to)
    {
        string from = who.seat.name;
        Mouse(who.transform.position, true);
        Mouse(to.transform.position, true);
        Mouse(to.transform.position, false);
        Console.WriteLine($"[{Time.time,6:0.00}s] mouse: drag {who.name} from {from} to {to.name}: it sits on {who.seat.name}");
    }

    static void Mouse(Vector3 over, bool held)
    {
        Simulation.mousePosition = Grid.cam.WorldToScreenPoint(over);
        Simulation.mouseButton = held;
        Step();
    }
}
