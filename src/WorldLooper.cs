/*
 * Moves a trigger so it stays CameraOffset ahead of the camera's x on every frame. Tree, Floor and
 * Firefly panels that touch the trigger jump forward by their width times their panel count, which
 * forms an endless strip. Any other object on a CollisionMask layer is returned to ObjectPool,
 * except Top and Bottom Elements.
 */
using UnityEngine;

public class WorldLooper : MonoBehaviour
{
    public static WorldLooper Instance { get; private set; }

    public float CameraOffset;
    public Camera MainCamera;
    public LayerMask CollisionMask;

    public int TreePanels = 3;
    public int FloorPanels = 3;
    public int FireflyPanels = 3;

    public void Awake()
    {
        Instance = this;
    }

    public void Start()
    {
        SetPositionToCamera();
    }

    public void Update()
    {
        SetPositionToCamera();
    }

    public void SetPositionToCamera()
    {
        transform.position = new Vector3(MainCamera.transform.position.x + CameraOffset, transform.position.y, transform.position.z);
    }

    public void OnTriggerEnter2D(Collider2D other)
    {
        // Shifts 1 to the object's layer bit and tests it against the mask. Objects on unselected
        // layers are ignored.
        if ((CollisionMask.value & (1 << other.gameObject.layer)) == 0)
        {
            return;
        }

        if (other.gameObject.tag == "Tree" || other.gameObject.tag == "Floor" || other.gameObject.tag == "Firefly")
        {
            // Uses the collider's size as the panel width, and requires the collider to be a
            // BoxCollider2D. For example, a floor width of 10 with FloorPanels at 3 moves a panel
            // at x 20 to x 50, past the other two.
            float x = ((BoxCollider2D)other).size.x;
            Vector3 pos = other.transform.position;

            if (other.gameObject.tag == "Tree")
            {
                pos.x += x * TreePanels;
            }
            else if (other.gameObject.tag == "Floor")
            {
                pos.x += x * FloorPanels;
            }
            else if (other.gameObject.tag == "Firefly")
            {
                pos.x += x * FireflyPanels;
            }

            other.transform.position = pos;
        }
        else
        {
            // These tags are neither moved nor pooled.
            if (other.gameObject.tag == "Top Element" || other.gameObject.tag == "Bottom Element")
                return;

            ObjectPool.Instance.PoolObject(other.gameObject);
        }
    }
}
