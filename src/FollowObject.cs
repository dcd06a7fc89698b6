/*
 * Each Update, copies the Following transform's x and/or y onto this object, keeps its own z, and
 * adds Offset.
 */
using UnityEngine;

public class FollowObject : MonoBehaviour
{
    public Vector2 Offset;
    public Transform Following;
    public bool FollowOnX = true;
    public bool FollowOnY = true;

    // Update is called once per frame
    public void Update()
    {
        var x = this.transform.position.x;
        var y = this.transform.position.y;

        if(FollowOnX)
        {
            x = Following.transform.position.x;
        }   

        if(FollowOnY)
        {
            y = Following.transform.position.y;
        }


        // Example: Following at (5, 2), Offset (1, 0), FollowOnY off and own y 3 gives (6, 3).
        this.transform.position = new Vector3(x, y, this.transform.position.z) + (Vector3)Offset;
    }
}
