/*
 * Holds one grid cell's state (coordinates, karma, steering and occupant) and pushes colour and
 * hallway changes directly onto its renderers and bodies.
 */
using UnityEngine;
public class Seat : MonoBehaviour
{
    public Renderer[] colorBodies;
    public Renderer floor;
    public GameObject[] seatBodies;
    public Entity entityPrefab;
    public TextMesh lblNumber;
    
    public Entity entity;

    public int x;
    public int z;

    public PlaneGrid grid;
    public int karma;

    private Color _colorSeat;
    public Vector2 steer;
    private bool _hallway;

    /// <summary>
    /// Reads and writes the floor renderer's material colour directly, with no cached value.
    /// </summary>
    public Color colorFloor
    {
        get => floor.material.color;
        set => floor.material.color = value;
    }
    public Color colorSeat
    {
        get => _colorSeat;
        set
        {
            _colorSeat = value;
            foreach (var colorBody in colorBodies)
            {
                colorBody.material.color = value;
            }
        }
    }

    /// <summary>
    /// Hallway seats hide their seat bodies; the setter acts only on a change, so assigning false
    /// to a new seat leaves the bodies as the prefab has them.
    /// </summary>
    public bool hallway
    {
        get => _hallway;
        set
        {
            if (_hallway != value)
            {
                _hallway = value;
                foreach (var body in seatBodies)
                {
                    body.SetActive(!value);
                }
            }
        }
    }
    public bool usable = true;

    /// <summary>
    /// When entityPrefab is set, spawns it and links it back to this seat; unlike
    /// PlaneGrid.AddEntity, it does not position or parent it.
    /// </summary>
    void Start()
    {
        _colorSeat = Color.blue;
        if (entityPrefab != null)
        {
            entity = Instantiate(entityPrefab);
            entity.seat = this;
        }
    }

    void Update()
    {

    }
}
