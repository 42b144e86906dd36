/*
 * Builds in code the scene that the game scripts expect and returns its Game component. Add gives
 * each widget, collider, camera and prefab its own GameObject, and the fields are wired to one
 * another as the objects are made. Simulation.Clear comes before any object exists, and Game is
 * added last of all.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Builds in code what the editor's scene and prefabs hold, with every field the scripts read wired.
/// The prefabs sit under an inactive object, so they get no lifecycle and are never hit.
/// </summary>
public static class Scene
{
    public static Game Build()
    {
        Simulation.Clear();
        var game = new GameObject("Game");
        var prefabs = new GameObject("Prefabs");
        prefabs.SetActive(false);

        var ui = Add<UI>("UI");
        ui.beatGroup = Add<CanvasGroup>("Beat", ui.transform);
        ui.barPitch = Add<Scrollbar>("Pitch", ui.transform);
        ui.barRoll = Add<Scrollbar>("Roll", ui.transform);
        ui.lblAltitude = Add<Text>("Altitude", ui.transform);
        ui.lblAngle = Add<Text>("Angle", ui.transform);
        ui.lblTitle = Add<Text>("Title", ui.transform);
        ui.lblDescription = Add<Text>("Description", ui.transform);
        ui.imgHelp = Add<Image>("Help", ui.transform);
        ui.sndCheckpoint = Clip("checkpoint");
        ui.sndBeat = Clip("beat");

        var terrain = Add<Terrain>("Terrain");
        // The ground is a 2000 × 1 × 2000 box centred at (250, -0.5, 250), so its top face lies at
        // y = 0 and it spans -750..1250 on x and z.
        terrain.gameObject.AddComponent<Collider>().size = new Vector3(2000, 1, 2000);
        terrain.transform.position = new Vector3(250, -0.5f, 250);

        var plane = Add<Plane>("Plane");
        // The plane starts 15 up at z = 50; the checkpoints below sit at the same x and height at
        // z = 170, 290 and 410 (50 + 120 i), straight ahead along +Z.
        plane.transform.position = new Vector3(250, 15, 50);
        plane.gameObject.AddComponent<Rigidbody>();
        plane.gameObject.AddComponent<Collider>().size = new Vector3(2, 1, 3);
        plane.liftByAngle = new AnimationCurve();
        plane.dragByAngle = new AnimationCurve();
        plane.interiorHandle = new GameObject("Interior Handle");
        plane.interiorHandle.transform.parent = plane.transform;
        // Set after the parent: the parent setter keeps the world position, so the other order
        // would leave the handle at world (0, 50, 0) rather than 50 above the plane.
        plane.interiorHandle.transform.localPosition = new Vector3(0, 50, 0);
        ui.plane = plane;

        plane.interior = new GameObject("Interior");
        var grid = Add<PlaneGrid>("Grid", plane.interior.transform);
        grid.cam = Add<Camera>("Cabin Camera", plane.interior.transform);
        grid.cam.transform.localPosition = new Vector3(-0.5f, 10, -0.5f);
        // Looking straight down with right along +X and up along +Z, the camera maps world x to
        // screen x and world z to screen y, 60 pixels per unit at orthographic size 5.
        grid.cam.transform.localRotation = Quaternion.LookRotation(Vector3.down, Vector3.forward);
        // The character components are added after Passenger returns, so the regular prefab
        // carries only Entity.
        grid.prefabSeat = SeatPrefab(prefabs.transform);
        grid.prefabEntRegular = Passenger(prefabs.transform, "Passenger", "Just wants to get there.");
        grid.prefabEntSalaryman = Passenger(prefabs.transform, "Salaryman", "Passes on whatever disturbs him, one beat at a time.");
        grid.prefabEntSalaryman.gameObject.AddComponent<CharSalaryman>();
        grid.prefabEntBro = Passenger(prefabs.transform, "Bro", "Shouts now and then, and at once when another bro does.");
        grid.prefabEntBro.gameObject.AddComponent<CharBro>().sndBro = Clip("bro");
        grid.prefabEntBaby = Passenger(prefabs.transform, "Baby", "Cries on and off.");
        grid.prefabEntBaby.gameObject.AddComponent<CharBaby>().sndCry = Clip("cry");

        var tutorial = Add<Tutorial>("Tutorial");
        tutorial.sndNext = Clip("next");
        tutorial.theCheckpoint = Checkpoint(null, Vector3.one * 1000);
        tutorial.allCheckpoints = new GameObject("All Checkpoints");
        for (int i = 1; i <= 3; i++)
            Checkpoint(tutorial.allCheckpoints.transform, new Vector3(250, 15, 50 + 120 * i));
        // Deactivated only after its children exist, so activeInHierarchy turns all three off too.
        tutorial.allCheckpoints.SetActive(false);

        // Added last, as its Awake looks for the UI.
        var g = game.AddComponent<Game>();
        g.plane = plane;
        return g;
    }

    /// <summary>
    /// The parent is set before AddComponent, so the Wake that AddComponent calls sees an inactive
    /// parent. The new object keeps its world origin, which matches its parent only while that
    /// parent is at the origin, as each parent is here.
    /// </summary>
    static T Add<T>(string name, Transform parent = null) where T : Component
    {
        var go = new GameObject(name);
        go.transform.parent = parent;
        return go.AddComponent<T>();
    }

    /// <summary>
    /// 22050 samples at 44100 Hz give each clip a length of 0.5 s, so an AudioSource playing it
    /// reports isPlaying for that long.
    /// </summary>
    static AudioClip Clip(string name) => AudioClip.Create(name, 22050, 1, 44100, false);

    static Seat SeatPrefab(Transform prefabs)
    {
        var seat = Add<Seat>("Seat", prefabs);
        seat.gameObject.layer = LayerMask.NameToLayer("Interior");
        seat.gameObject.AddComponent<Collider>().size = new Vector3(1, 0.2f, 1);
        seat.floor = Add<Renderer>("Floor", seat.transform);
        var cushion = Add<Renderer>("Cushion", seat.transform);
        seat.colorBodies = new[] { cushion };
        seat.seatBodies = new[] { cushion.gameObject };
        seat.lblNumber = Add<TextMesh>("Label", seat.transform);
        return seat;
    }

    static Entity Passenger(Transform prefabs, string name, string description)
    {
        var entity = Add<Entity>(name, prefabs);
        entity.gameObject.layer = LayerMask.NameToLayer("InteriorEntity");
        entity.gameObject.AddComponent<Collider>().size = new Vector3(0.6f, 1, 0.6f);
        entity.name = name;
        entity.description = description;
        entity.sprite = new Sprite { name = "blank" };
        entity.head = new GameObject("Head").transform;
        entity.head.parent = entity.transform;
        entity.head.localPosition = new Vector3(0, 0.4f, 0);
        entity.rendTorso = Add<Renderer>("Torso", entity.transform);
        return entity;
    }

    static GameObject Checkpoint(Transform parent, Vector3 position)
    {
        var checkpoint = Add<Collider>("Checkpoint", parent);
        checkpoint.isTrigger = true;
        // Only 2 deep along z and across the plane's +Z path, so the plane gets a single
        // OnTriggerEnter as it enters.
        checkpoint.size = new Vector3(20, 20, 2);
        checkpoint.gameObject.tag = "Checkpoint";
        checkpoint.transform.position = position;
        return checkpoint.gameObject;
    }
}
