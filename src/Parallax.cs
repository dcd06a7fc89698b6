/*
 * Each LateUpdate, shifts every background on x by this object's x movement since the last frame
 * times ParallaxScale, divided by ParallaxReductionFactor to the power of the layer index.
 */
using UnityEngine;

public class Parallax : MonoBehaviour
{
    public Transform[] Backgrounds;
    public float ParallaxScale;
    public float ParallaxReductionFactor;  
    public float Smoothing;             

    private Vector3 _lastPosition;
    private Transform _transform;

    /// <summary>
    /// Setting this changes the baseline, so the next frame's shift is measured from the new value.
    /// </summary>
    public Vector3 LastPosition
    {
        get { return _lastPosition; }
        set { _lastPosition = value; }
    }
    // Use this for initialization
    public void Start()
    {
        _transform = transform;
        _lastPosition = _transform.position;
    }

    // Update is called once per frame
    public void LateUpdate()
    {
        var parallax = (_transform.position.x - _lastPosition.x) * ParallaxScale;

        for(int i = 0; i < Backgrounds.Length; i++)
        {
            // Example: a move of 2 with scale 0.5 gives 1; with factor 2, layers 0, 1 and 2 move
            // 1, 0.5 and 0.25.
            var bgTargetPosX = Backgrounds[i].position.x + parallax / Mathf.Pow(ParallaxReductionFactor, i);

            Backgrounds[i].position = new Vector3(bgTargetPosX, Backgrounds[i].position.y, Backgrounds[i].position.z);
        }

        // Storing the position makes each frame apply only that frame's movement.
        _lastPosition = _transform.position;
    }
}
