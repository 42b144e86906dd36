/*
 * Builds a grid of seats from two row strings, places passengers on it, lets the player drag them
 * between seats, and turns the grid's karma into the plane's steering. Start parses the map and
 * entity strings, creates each seat and any entity for it, and subscribes to the game's pulse and
 * beat events. On each post-pulse, RefreshKarma zeroes all karma, advances every ripple by one
 * ring, then adds each occupant's effectiveMood. RefreshSteer then averages the karma of the
 * steering seats into steerTarget. Update eases the plane's roll and altitude controls toward that
 * target every frame and handles mouse picking and dragging.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using System.Linq;

public class PlaneGrid : MonoBehaviour
{
    /// <summary>
    /// Rows are separated by '|' and each character is one seat, read by Start as column x of row
    /// z. A space makes a hallway, 'A' makes an unusable seat, and characters found in _colors and
    /// _steerings set the seat's colour and steering direction.
    /// </summary>
    private string stringMap = "A        |.. UUU ..|L. UUU .R|LL ... RR|LL ... RR|LL ... RR|LL ... RR|L. DDD .R|.. DDD ..|";
    /// <summary>
    /// Uses the same row layout as stringMap; each character picks which entity, if any, Start
    /// spawns at that seat and with which personalityMood.
    /// </summary>
    private string stringEntsTutorial = ".        |.R R.. .2|.. ... ..|.. .R. ..|-. .-. ..|S. -2. ..|.. .2. .-|.. ... ..|-. .RR .2|";
    private Dictionary<char, Color> _colors = new Dictionary<char, Color>()
    {
        { 'A', Color.white },
        { 'L', Color.black },
        { 'R', Color.red },
        { 'U', Color.cyan },
        { 'D', Color.magenta }
    };
    /// <summary>
    /// Direction each steering seat pushes the plane; RefreshSteer weights it by the seat's karma.
    /// </summary>
    private Dictionary<char, Vector2> _steerings = new Dictionary<char, Vector2>()
    {
        { 'L', new Vector2(-1, 0) },
        { 'R', new Vector2(1, 0) },
        { 'U', new Vector2(0, 1) },
        { 'D', new Vector2(0, -1) },
    };

    public Entity prefabEntRegular;
    public Entity prefabEntBro;
    public Entity prefabEntBaby;
    public Entity prefabEntSalaryman;
    public Seat prefabSeat;

    /// <summary>
    /// Indexed [x, z], where x is the column within a row and z is the row; filled by Start.
    /// </summary>
    public Seat[,] map;

    public Vector3 seatDistance = Vector3.one;
    public Vector3 entityOffset = new Vector3(0, 0.45f, -0.1f);

    public Camera cam;
    /// <summary>
    /// Only seats with a non-zero steer, collected at the end of Start.
    /// </summary>
    public Seat[] seatsSteerable;
    public List<AutomataState> automata = new List<AutomataState>();

    /// <summary>
    /// Four orthogonal neighbours, so ripples spread in rings of equal Manhattan distance from
    /// their origin.
    /// </summary>
    private Vector2Int[] dirListRipple = new Vector2Int[]
    {
        new Vector2Int(-1, 0),
        new Vector2Int(1, 0),
        new Vector2Int(0, 1),
        new Vector2Int(0, -1)
    };
    public float karmaSteerRollMult = 1;
    public float karmaSteerPitchMult = 1;
    public float karmaLerp = 1;
    /// <summary>
    /// Desired roll (x) and altitude (y) control, recomputed every pulse and approached gradually
    /// in Update.
    /// </summary>
    private Vector2 steerTarget;
    /// <summary>
    /// Entity held by the mouse, or null; it also selects which layer Update raycasts against.
    /// </summary>
    private Entity dragging;

    private bool InsidePlaneCoords(int x, int z)
    {
        return 0 <= x && x < map.GetLength(0) && 0 <= z && z < map.GetLength(1);
    }
    /// <summary>
    /// Advances a ripple by exactly one ring: only seats queued before the loop are processed, and
    /// neighbours found now wait for the next call. Neighbours are marked visited when enqueued, so
    /// a seat enters the queue at most once per ripple. Example with ttl 3 from one seat: three
    /// calls reach that seat, then its four neighbours, then seats two steps away, leaving ttl at 0
    /// so RefreshKarma drops it.
    /// </summary>
    private void StepAutomata(AutomataState state)
    {
        // Post-decrement: a ttl of 0 or less returns at once and still drops by one, so a ripple
        // created with ttl 0 never touches any seat.
        if (state.ttl-- <= 0)
            return;

        // Snapshot of the queue length, so seats enqueued during this loop are not processed until
        // the next call.
        int size = state.pending.Count;
        while (size-- != 0)
        {
            var seat = state.pending.Dequeue();
            seat.karma += state.karmaDelta;

            if (seat.entity)
            {
                var charBase = seat.entity.GetComponent<CharBase>();
                if (charBase)
                {
                    charBase.OnRippleTouch(state);
                }
            }

            state.visited.Add(seat);

            foreach  (var dir in dirListRipple)
            {
                var ix = seat.x + dir.x;
                var iz = seat.z + dir.y;
                if (!InsidePlaneCoords(ix, iz)) 
                    continue;

                Seat neighbour = map[ix, iz];
                if (!state.visited.Contains(neighbour))
                {
                    state.visited.Add(neighbour);
                    state.pending.Enqueue(neighbour);
                }
            }
        }
    }

    /// <summary>
    /// Sums karma times steer over the steering seats and divides each axis by the number of seats
    /// steering on that axis, then negates and scales the result. Example: if the only charged seat
    /// steers left (steer.x -1) with karma -2, steerSum.x is 2, so steerTarget.x is -2 *
    /// karmaSteerRollMult divided by the count of left and right seats, a negative roll.
    /// </summary>
    private void RefreshSteer()
    {
        var steerSum = Vector2.zero;
        var steerCount = new Vector2Int(0, 0);
        foreach (var seat in seatsSteerable)
        {
            steerSum += seat.karma * seat.steer;
            if (seat.steer.x != 0) steerCount.x++;
            if (seat.steer.y != 0) steerCount.y++;
        }

        this.steerTarget.x = -karmaSteerRollMult * steerSum.x / steerCount.x;
        this.steerTarget.y = -karmaSteerPitchMult * steerSum.y / steerCount.y;
    }
    /// <summary>
    /// Karma is rebuilt from zero each pulse, so a seat's value is only the ripple fronts passing
    /// over it this pulse plus its occupant's effectiveMood.
    /// </summary>
    private void RefreshKarma()
    {
        var entities = new List<Entity>();
        for (int x = 0; x < map.GetLength(0); x++)
        {
            for (int z = 0; z < map.GetLength(1); z++)
            {
                var seat = map[x, z];
                seat.karma = 0;

                if (seat.entity)
                    entities.Add(seat.entity);
            }
        }

        // Iterates backwards so RemoveAt never shifts an entry that is still to be visited; a
        // ripple is removed in the same pulse its ttl reaches 0.
        for (int i = automata.Count - 1; i >= 0; i--)
        {
            var state = automata[i];
            StepAutomata(state);
            if (state.ttl <= 0)
            {
                automata.RemoveAt(i);
            }
        }

        // Moods are added after the ripples, so the colour and number set below show both
        // contributions.
        foreach (var e in entities)
        {
            e.seat.karma += e.effectiveMood;
        }

        for (int x = 0; x < map.GetLength(0); x++)
        {
            for (int z = 0; z < map.GetLength(1); z++)
            {
                var seat = map[x, z];

                // Hue 0 for negative karma, 0.75 otherwise; saturation grows with the karma's
                // magnitude, e.g. karma -2 or +2 gives 0.5 and 4 or more either way gives 1, while
                // zero karma stays grey.
                seat.colorFloor = Color.HSVToRGB(seat.karma < 0 ? 0 : 0.75f, Mathf.Clamp01(Mathf.Abs(seat.karma) / 4f), 0.75f);
                // Custom numeric format: positive karma is shown with a leading plus, negative
                // karma with its minus sign.
                seat.lblNumber.text = seat.karma.ToString("+0;-#;");

                if (seat.entity)
                    entities.Add(seat.entity);
            }
        }
    }

    private void OnBeat(int absBeat)
    {

    }

    /// <summary>
    /// Karma has to be refreshed first, since RefreshSteer reads the karma values this pulse has
    /// just produced.
    /// </summary>
    private void OnPostPulse(int absPulse, int relPulse)
    {
        RefreshKarma();
        RefreshSteer();
    }

    /// <summary>
    /// Removes the handlers Start added, so the game instance keeps no references to a destroyed
    /// grid.
    /// </summary>
    private void OnDestroy()
    {
        Game.instance.OnPostPulse -= OnPostPulse;
        Game.instance.OnBeat -= OnBeat;
    }

    /// <summary>
    /// Links entity and seat both ways and places the entity above the seat. It neither checks
    /// whether the seat is occupied nor clears the entity's previous seat; the drop handling in
    /// Update clears the old seat itself.
    /// </summary>
    public void AddEntity(Entity ent, Seat seat)
    {
        ent.transform.parent = transform.parent;
        seat.entity = ent;
        ent.seat = seat;
        ent.transform.localPosition = seat.transform.localPosition + entityOffset;
        ent.transform.localRotation = Quaternion.identity;
    }

    void Start()
    {
        // The map is sized from the first row's length and the row count, so every row of both
        // strings must be at least that long and the entity string needs at least as many rows, or
        // the indexing below throws.
        var data = stringMap.Split(new[] { '|' }, StringSplitOptions.RemoveEmptyEntries).Select(x => x.ToArray()).ToArray();
        var ents = stringEntsTutorial.Split(new[] { '|' }, StringSplitOptions.RemoveEmptyEntries).Select(x => x.ToArray()).ToArray();

        Game.instance.OnPostPulse += OnPostPulse;
        Game.instance.OnBeat += OnBeat;

        map = new Seat[data[0].Length, data.Length];
        for (int x = 0; x < map.GetLength(0); x++)
        {
            for (int z = 0; z < map.GetLength(1); z++)
            {
                char c = data[z][x];
                char e = ents[z][x];
                var seat = GameObject.Instantiate(prefabSeat, transform);
                seat.x = x;
                seat.z = z;
                seat.grid = this;
                // Initial gradient by position, replaced by the karma colour at the first
                // post-pulse.
                seat.colorFloor = new Color(0.5f * x / map.GetLength(0), 0.05f, 0.5f * z / map.GetLength(1));
                seat.name = $"Seat[{x},{z}]";
                map[x, z] = seat;
                // Centres the grid on this transform: with a width of 10, column 0 sits at -5 *
                // seatDistance.x and column 9 at 4 * seatDistance.x, and every seat shares height
                // seatDistance.y.
                seat.transform.localPosition = new Vector3((x - map.GetLength(0) / 2f) * seatDistance.x, seatDistance.y, (z - map.GetLength(1) / 2f) * seatDistance.z);

                seat.hallway = c == ' ';
                // Hallways and 'A' seats are not usable, so Update refuses to drop passengers on
                // them.
                seat.usable = c != 'A' && c != ' ';

                Entity entity = null;

                // Any other character leaves the seat empty; 'S' and 'R' both get mood 0 but use
                // different prefabs.
                switch (e)
                {
                    case 'S':
                        entity = GameObject.Instantiate(prefabEntSalaryman);
                        entity.personalityMood = 0;
                        break;
                    case 'R':
                        entity = GameObject.Instantiate(prefabEntRegular);
                        entity.personalityMood = 0;
                        break;
                    case '-':
                        entity = GameObject.Instantiate(prefabEntRegular);
                        entity.personalityMood = -1;
                        break;
                    case '2':
                        entity = GameObject.Instantiate(prefabEntRegular);
                        entity.personalityMood = -2;
                        break;
                    case '+':
                        entity = GameObject.Instantiate(prefabEntRegular);
                        entity.personalityMood = +1;
                        break;
                }

                if (entity)
                {
                    AddEntity(entity, seat);
                }

                if (_colors.TryGetValue(c, out var color))
                {
                    seat.colorSeat = color;
                }

                if (_steerings.TryGetValue(c, out var steer))
                {
                    seat.steer = steer;
                }
            }
        }

        // Runs after every seat exists; seats whose character had no steering entry keep a zero
        // steer and are left out.
        seatsSteerable = map.OfType<Seat>().Where(s => s.steer != Vector2.zero).ToArray();
    }

    /// <summary>
    /// Starts a ripple at one seat, which spreads on later pulses. For out-of-range coordinates it
    /// logs a warning and returns a state that is never added to automata, so it has no effect.
    /// karmaDelta is not set here; whatever the returned state carries is what each reached seat
    /// receives.
    /// </summary>
    public AutomataState AddRipple(int x, int z, int ttl, CharBase instigator)
    {
        AutomataState state = new AutomataState();
        if (!InsidePlaneCoords(x, z))
        {
            Debug.LogWarning("AddRipple invalid coords");
            return state;
        }
        state.ttl = ttl;
        state.instigator = instigator;

        state.pending.Enqueue(map[x, z]);

        automata.Add(state);

        return state;
    }

    public void OnMouseDownSeat(Seat seat)
    {
        if (seat.entity)
        {

        }
    }

    void Update()
    {
        // Moving by karmaLerp * deltaTime closes a fraction of the remaining gap each frame; for
        // example, with karmaLerp 1 at 60 fps, about 1/60 of it.
        Game.instance.plane.steerRoll = Mathf.Lerp(Game.instance.plane.steerRoll, steerTarget.x, karmaLerp * Time.deltaTime);
        Game.instance.plane.steerAltitude = Mathf.Lerp(Game.instance.plane.steerAltitude, steerTarget.y, karmaLerp * Time.deltaTime);

        Ray ray = cam.ScreenPointToRay(Input.mousePosition);
        // With nothing held, only entities are hit, so hovering picks a passenger; while dragging,
        // only the Interior layer is hit, so the ray finds the seat under the held entity rather
        // than the entity itself.
        var visible = (dragging == null ? LayerMask.GetMask("InteriorEntity") : LayerMask.GetMask("Interior"));
        if (Physics.Raycast(ray, out var hit, 1000, visible))
        {
            Debug.DrawLine(hit.point + hit.normal, hit.point + hit.normal + Vector3.right);
            Debug.DrawLine(hit.point + hit.normal, hit.point + hit.normal + Vector3.forward);

            if (dragging)
            {
                // Holds the entity one unit back along the ray from the hit surface, so it stays
                // in front of what is under the cursor.
                dragging.transform.position = hit.point - ray.direction;

                if (Input.GetMouseButtonUp(0))
                {
                    var seat = hit.transform.GetComponent<Seat>();
                    // Drops only onto a usable, empty seat; otherwise the entity keeps its old
                    // seat and snaps back to it below.
                    if (seat != null && seat.usable && seat.entity == null)
                    {
                        if (dragging.seat)
                        {
                            dragging.seat.entity = null;
                        }

                        seat.entity = dragging;
                        dragging.seat = seat;
                    }
                    if (dragging.seat != null)
                    {
                        dragging.transform.localPosition = dragging.seat.transform.localPosition + entityOffset;
                    }
                    dragging = null;
                }
            }
            else
            {
                // Hovering loads the entity's info every frame, and holding the button starts a
                // drag.
                var ent = hit.transform.GetComponent<Entity>();
                if (ent != null)
                {
                    ent.LoadInfo();

                    if (Input.GetMouseButton(0))
                    {
                        dragging = ent;
                    }
                }
            }
        }
    }
}
