using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

// The stand-in's scene is static, so the tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>Each test builds the scene as the example does and runs it frame by frame.</summary>
public class GameTests
{
    static PlaneGrid Grid => Object.FindObjectOfType<PlaneGrid>();
    static Seat At(int x, int z) => Grid.map[x, z];

    static Game Start()
    {
        var game = Scene.Build();
        Simulation.Frame();
        return game;
    }

    static T Place<T>(Entity prefab, int x, int z, float mood = 0) where T : Component
    {
        var entity = Object.Instantiate(prefab);
        entity.personalityMood = mood;
        Grid.AddEntity(entity, At(x, z));
        return entity.GetComponent<T>();
    }

    static string Output(Action run)
    {
        var old = Console.Out;
        var output = new StringWriter();
        Console.SetOut(output);
        try { run(); }
        finally { Console.SetOut(old); }
        return output.ToString();
    }

    [Fact]
    public void StartPlaysTheTutorialThroughToPassengerInfo()
    {
        string output = Output(Program.Main);

        var steps = new[] { "INFO Steering left", "INFO Steering right", "INFO Archetypes", "INFO Points", "[sound] checkpoint", "INFO Archetypes", "INFO Good luck!", "MOOD: " };
        int at = 0;
        foreach (var step in steps)
            Assert.True((at = output.IndexOf(step, at) + 1) > 0, $"{step} missing or out of order");
        var passengers = Grid.map.Cast<Seat>().Where(s => s.entity).Select(s => s.entity).ToArray();
        Assert.Single(passengers, e => e.GetComponent<CharBaby>());
        Assert.Equal(2, passengers.Count(e => e.GetComponent<CharBro>()));
        Assert.True(Object.FindObjectOfType<Tutorial>().allCheckpoints.activeSelf);
        Assert.Null(Game.instance.ui.tutorial);
    }

    [Fact]
    public void TutorialWaitsForTheRollBeforeGoingOn()
    {
        var game = Start();
        Simulation.Run(60);
        Assert.Equal("Steering left", game.ui.lblTitle.text);
        Assert.NotNull(game.ui.tutorial);
    }

    [Fact]
    public void BeatClockFiresEveryPulsesPerBeatPulsesWithPreEventsFirstAndItsSound()
    {
        var game = Scene.Build();
        var events = new List<string>();
        int pulses = 0, relPulse = -1;
        game.OnPulse += (p, r) => { pulses++; relPulse = r; };
        game.OnPreBeat += b => events.Add("pre");
        game.OnBeat += b =>
        {
            events.Add($"beat on relPulse {relPulse}");
            Assert.InRange(game.nextBeatTime, game.beatPeriod - Time.deltaTime, game.beatPeriod);
        };

        string output = Output(() => Simulation.Run(100, () => pulses == 12));

        Assert.Equal(Enumerable.Repeat(new[] { "pre", "beat on relPulse 0" }, 3).SelectMany(e => e), events);
        Assert.Equal(3, output.Split('\n').Count(l => l == "[sound] beat"));
    }

    [Fact]
    public void CabinIsLaidOutFromTheMapStrings()
    {
        Start();
        var seats = Grid.map.Cast<Seat>().ToArray();

        Assert.Equal((9, 9), (Grid.map.GetLength(0), Grid.map.GetLength(1)));
        Assert.Equal(24, seats.Count(s => s.hallway));
        Assert.All(seats.Where(s => s.hallway), s => Assert.False(s.seatBodies[0].activeSelf));
        Assert.Equal(56, seats.Count(s => s.usable));
        Assert.Equal(new[] { 10, 10, 6, 6 }, new[] { new Vector2(-1, 0), new Vector2(1, 0), new Vector2(0, 1), new Vector2(0, -1) }
            .Select(steer => Grid.seatsSteerable.Count(s => s.steer == steer)));
        var passengers = seats.Where(s => s.entity).Select(s => s.entity).ToArray();
        Assert.Equal(15, passengers.Length);
        Assert.Equal(-13, passengers.Sum(e => e.personalityMood));
        Assert.Equal(-2, At(4, 5).entity.personalityMood);
        Assert.NotNull(At(0, 5).entity.GetComponent<CharSalaryman>());
        Assert.Equal(At(1, 1).transform.localPosition + Grid.entityOffset, At(1, 1).entity.transform.localPosition);
    }

    [Fact]
    public void KarmaIsTheMoodPlusTheRipplesShownOnLabelAndFloor()
    {
        Start();
        Place<Entity>(Grid.prefabEntRegular, 3, 2, +2);
        Place<Entity>(Grid.prefabEntRegular, 5, 2, -2);
        Grid.AddRipple(8, 1, 1, null);
        Simulation.Run(1);

        Assert.Equal(("+2", "-2", "-3", 0), (At(3, 2).lblNumber.text, At(5, 2).lblNumber.text, At(8, 1).lblNumber.text, At(4, 7).karma));
        Color purple = At(3, 2).floor.material.color, red = At(5, 2).floor.material.color, grey = At(4, 7).floor.material.color;
        Assert.True(purple.b > purple.r && purple.r > purple.g, $"{purple} is not purple");
        Assert.True(red.r > red.g && red.g == red.b, $"{red} is not red");
        Assert.True(grey.r == grey.g && grey.g == grey.b, $"{grey} is not grey");
        // Karma 2 either way is half saturated.
        Assert.Equal((0.375f, 0.375f), (purple.g, red.g));

        Simulation.Run(1);
        Assert.Equal("-2", At(8, 1).lblNumber.text);
    }

    static Plane SteerWithNegativity(params (int x, int z)[] seats)
    {
        var game = Start();
        foreach (var (x, z) in seats) Place<Entity>(Grid.prefabEntRegular, x, z, -2);
        return game.plane;
    }

    [Fact]
    public void NegativityOnBlackSeatsBanksLeftAndOnRedSeatsRight()
    {
        var plane = SteerWithNegativity((0, 2), (0, 3), (1, 3));
        Assert.True(Simulation.Run(10, () => plane.rollAngle < -2));
        Assert.True(plane.steerRoll < 0);

        plane = SteerWithNegativity((7, 3), (8, 3), (7, 4));
        Assert.True(Simulation.Run(10, () => plane.rollAngle > 2));
        Assert.True(plane.steerRoll > 0);
    }

    [Fact]
    public void NegativityOnCyanSeatsRaisesThePlaneAndOnMagentaSeatsLowersIt()
    {
        var plane = SteerWithNegativity((4, 1), (5, 1), (3, 2), (4, 2), (5, 2));
        Simulation.Run(20, () => Mathf.Abs(plane.transform.position.y - 15) > 1);
        Assert.True(plane.steerAltitude > 0.5f);
        Assert.True(plane.transform.position.y > 16);

        plane = SteerWithNegativity((3, 7), (4, 7), (5, 7), (3, 8));
        Simulation.Run(20, () => Mathf.Abs(plane.transform.position.y - 15) > 1);
        Assert.True(plane.steerAltitude < -0.5f);
        Assert.True(plane.transform.position.y < 14);
    }

    [Fact]
    public void PlaneWrapsAtTheEdgesRespawnsAfterTouchingTheGroundAndPredictsItsPath()
    {
        var plane = Start().plane;
        var spheres = (Transform[])typeof(Plane).GetField("projectedPathSpheres", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(plane);
        // The first marks where the plane will be on the next beat.
        var nextBeat = plane.transform.position + plane.GetComponent<Rigidbody>().velocity * Game.instance.nextBeatTime;
        Assert.True((spheres[0].position - nextBeat).magnitude < 1e-3f);
        Assert.True(Vector3.Dot(spheres[0].position - plane.transform.position, plane.transform.forward) > 0);

        plane.transform.position = new Vector3(505, 15, -31);
        Simulation.Frame();
        Assert.InRange(plane.transform.position.x, 0, 1);
        Assert.InRange(plane.transform.position.z, 480, 481);

        Simulation.Run(1);
        plane.transform.position = new Vector3(100, 0.2f, 100);
        plane.transform.rotation = Quaternion.AngleAxis(120, Vector3.forward);
        Simulation.Frame();
        Assert.True(plane.transform.position.y >= 15);
        Assert.True(Vector3.Dot(plane.transform.up, Vector3.up) > 0.99f);
    }

    [Fact]
    public void FlyingThroughACheckpointRemovesItCountsItAndPlaysItsSound()
    {
        var game = Start();
        var checkpoint = Object.FindObjectOfType<Tutorial>().theCheckpoint;
        var other = Object.Instantiate(checkpoint);
        other.tag = "Untagged";
        foreach (var (box, offset) in new[] { (checkpoint, 3), (other, 6) })
            box.transform.position = game.plane.transform.position + game.plane.transform.forward * offset;

        string output = Output(() => Simulation.Run(4));

        Assert.False(checkpoint);
        Assert.True(other);
        Assert.Equal(1, game.checkpoints);
        Assert.Contains("[sound] checkpoint", output);
    }

    [Fact]
    public void DraggedPassengerMovesToAUsableEmptySeatAndSnapsBackFromOthers()
    {
        Start();
        var passenger = At(1, 1).entity;

        Program.Drag(passenger, At(0, 1));
        Assert.Equal((At(0, 1), At(0, 1).entity, null), (passenger.seat, passenger, At(1, 1).entity));

        foreach (var refused in new[] { At(3, 1), At(2, 1), At(0, 0) })
        {
            Program.Drag(passenger, refused);
            Assert.Equal(At(0, 1), passenger.seat);
            Assert.Equal(At(0, 1).transform.localPosition + Grid.entityOffset, passenger.transform.localPosition);
        }
        Assert.NotEqual(passenger, At(3, 1).entity);
    }

    [Fact]
    public void HoveringShowsAPassengersInfoOnlyAfterTheTutorial()
    {
        var game = Start();
        string title = game.ui.lblTitle.text;
        Program.Hover(At(1, 1).entity);
        Assert.Equal(title, game.ui.lblTitle.text);

        Object.Destroy(Object.FindObjectOfType<Tutorial>());
        Simulation.Frame();
        Program.Hover(At(1, 1).entity);
        Assert.Equal("Passenger", game.ui.lblTitle.text);
        Assert.EndsWith("\n\nMOOD: +0", game.ui.lblDescription.text);
        Assert.Equal(At(1, 1).entity.sprite, game.ui.imgHelp.sprite);
        Program.Hover(At(8, 1).entity);
        Assert.EndsWith("MOOD: -2", game.ui.lblDescription.text);
    }

    [Fact]
    public void BabyCriesOnFourBeatsOfEightEachARippleOfFiveRings()
    {
        var game = Start();
        // Without the tutorial, whose steps would add passengers of their own.
        Object.Destroy(Object.FindObjectOfType<Tutorial>());
        var baby = Place<CharBaby>(Grid.prefabEntBaby, 8, 3);
        var cries = new List<bool>();
        int reach = -1;
        game.OnBeat += b => cries.Add(Grid.automata.Any(s => s.instigator == baby && s.ttl == 5));
        game.OnPostPulse += (p, r) => reach = Math.Max(reach, Grid.map.Cast<Seat>()
            .Where(s => s.karma < (s.entity ? s.entity.effectiveMood : 0)).Select(s => Math.Abs(s.x - 8) + Math.Abs(s.z - 3)).DefaultIfEmpty(-1).Max());

        Simulation.Run(100, () => cries.Count == 16);

        Assert.Equal(new[] { true, true, true, true, false, false, false, false }, cries.Skip(8));
        Assert.Equal(cries.Take(8), cries.Skip(8));
        Assert.Equal(4, reach);
    }

    [Fact]
    public void BroShoutsEveryTwentyPulsesAndAtOnceWhenAnotherBroShouts()
    {
        var game = Start();
        var bro = Place<CharBro>(Grid.prefabEntBro, 4, 2);
        var shouts = new List<int>();
        int pulse = -1;
        game.OnPulse += (p, r) =>
        {
            pulse = p;
            if (Grid.automata.Any(s => s.instigator == bro && s.ttl == 3 && s.karmaDelta == -2)) shouts.Add(p);
        };
        Simulation.Run(100, () => shouts.Count == 2);
        Assert.Equal(20, shouts[1] - shouts[0]);
        Assert.Equal("-2", At(4, 2).lblNumber.text);

        Simulation.Run(10, () => pulse == shouts[1] + 3);
        Grid.AddRipple(4, 2, 3, Object.Instantiate(Grid.prefabEntBro).GetComponent<CharBro>());
        Simulation.Run(3, () => shouts.Count == 3);
        // The ripple touches the bro on the next pulse, and it shouts on the one after.
        Assert.Equal(shouts[1] + 5, shouts[2]);
    }

    [Fact]
    public void SalarymanRelaysEachTouchingRippleFromItsSeatOneABeat()
    {
        var game = Start();
        var salaryman = At(0, 5).entity.GetComponent<CharSalaryman>();
        var relays = new List<Seat[]>();
        game.OnBeat += b => relays.Add(Grid.automata.Where(s => s.instigator == salaryman).Select(s => s.pending.Single()).ToArray());
        Grid.AddRipple(0, 4, 2, null);
        Grid.AddRipple(1, 5, 2, null);

        Simulation.Run(100, () => relays.Count == 4);

        Assert.Equal(new[] { 1, 1, 0 }, relays.Take(3).Select(r => r.Length));
        Assert.Equal(At(0, 5), relays[0][0]);
    }

    [Fact]
    public void HudFollowsThePlane()
    {
        var game = Start();
        var plane = game.plane;
        Simulation.Run(2);
        plane.transform.rotation = Quaternion.AngleAxis(30, Vector3.forward);
        (plane.steerRoll, plane.steerAltitude) = (-1, 1);
        Simulation.Frame();

        Assert.InRange(game.ui.barRoll.value, 0, 0.01f);
        Assert.InRange(game.ui.barPitch.value, 0.99f, 1);
        Assert.Equal($"Altitude: {Mathf.FloorToInt(plane.transform.position.y * 100 + 0.5f)}m", game.ui.lblAltitude.text);
        Assert.Equal("Roll: -30°", game.ui.lblAngle.text);
        Simulation.Run(3, () => game.nextBeatTime > game.beatPeriod - 0.1f);
        Assert.True(game.ui.beatGroup.alpha > 0.9f);
        Simulation.Run(1);
        Assert.Equal(0, game.ui.beatGroup.alpha);
    }
}
