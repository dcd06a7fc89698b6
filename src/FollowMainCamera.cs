/*
 * Each LateUpdate, moves this object to the main camera's x and/or y, keeping its own z and any
 * axis whose flag is off, then adds Offset.
 */
using UnityEngine;

public class FollowMainCamera : MonoBehaviour
{
    public Vector2 Offset;
    public bool FollowOnX = true;
    public bool FollowOnY = true;

    private Camera _camera;

    // Use this for initialization
    public void Start()
    {
        // The camera is looked up once, so a later change of main camera is not followed.
        _camera = Camera.main; 
    }

    // Update is called once per frame
    public void LateUpdate()
    {
        var x = this.transform.position.x;
        var y = this.transform.position.y;

        if(FollowOnX)
        {
            x = _camera.transform.position.x;
        }   

        if(FollowOnY)
        {
            y = _camera.transform.position.y;
        }


        this.transform.position = new Vector3(x, y, this.transform.position.z) + (Vector3)Offset;
    }
}
