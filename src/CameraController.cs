/*
 * Keeps the camera's x tracking the player each late frame, with a dead zone and lerp smoothing,
 * clamps it so the view stays inside the Bounds collider, and pins y to the height it had at
 * Start. After positioning, PlayShake adds a random offset while a shake started by Shake() is
 * still running. Shake() only arms the shared shake fields; LateUpdate consumes them every frame
 * until the duration has passed.
 */
using UnityEngine;

public class CameraController : MonoBehaviour
{
    public Transform Player;
    public Vector2 Margin;
    public Vector2 Smoothing;
    public BoxCollider2D Bounds;

    private Vector3 _min;
    private Vector3 _max;
    private float _originalY;
    private bool _shakeEnabled;
    private float _shakeDuration;
    private float _elapsedShakeTime;
    private float _shakeMagnitude;

    public bool IsFollowing { get; set; }
    public bool IsSmoothing { get; set; }

    public void Start()
    {
        _min = Bounds.bounds.min;
        _max = Bounds.bounds.max;
        IsFollowing = true;
        IsSmoothing = true;
        _originalY = transform.position.y;
    }

    public void LateUpdate()
    {
        var x = transform.position.x;
        var y = transform.position.y;
        // orthographicSize is half the view's height, so multiplying by the aspect ratio gives
        // half the view's width, e.g. size 5 at 1920x1080 gives about 8.89 units.
        var cameraHalfWidth = this.GetComponent<Camera>().orthographicSize * ((float)Screen.width / Screen.height);
        // This is a quarter of the visible width, so aiming the camera centre this far right of
        // the player keeps the player a quarter of the way in from the left edge.
        var halfWidth = cameraHalfWidth / 2;

        if (IsFollowing)
        {
            if (IsSmoothing)
            {
                // Dead zone: the camera only moves once the target is more than Margin.x away, and
                // then closes a fraction Smoothing.x * deltaTime of the gap, e.g. 5 at 60 fps is
                // about 8% per frame.
                if (Mathf.Abs(x - (Player.position.x + halfWidth)) > Margin.x)
                {
                    x = Mathf.Lerp(x, Player.position.x + halfWidth, Smoothing.x * Time.deltaTime);
                }
            }
            else
            {
                x = Player.position.x + halfWidth;
            }
        }

        // The camera centre stays at least half a view width inside each side of the bounds, so
        // the view edges never pass them.
        x = Mathf.Clamp(x, _min.x + cameraHalfWidth, _max.x - cameraHalfWidth);

        // Resetting y every frame removes the vertical shake offset from the previous frame; x
        // instead starts from last frame's shaken position.
        y = _originalY;

        transform.position = new Vector3(x, y, transform.position.z);
        // Shake is applied after the clamp, so its offset can briefly carry the view past the
        // bounds.
        PlayShake();
    }

    public void PlayShake()
    {
        if (_shakeEnabled)
        {
            if (_elapsedShakeTime < _shakeDuration)
            {
                _elapsedShakeTime += Time.deltaTime;
                var envelope = _elapsedShakeTime / _shakeDuration;
                // Full strength while envelope is at most 0.75, then a linear fall to 0 at the
                // end, e.g. envelope 0.875 gives 4*0.875-3 = 0.5, so downscaling 0.5.
                var downscaling = 1.0f - (Mathf.Clamp(4.0f * envelope - 3.0f, 0.0f, 1.0f));
                // Random.value is in [0,1], so each axis offset lies in [-magnitude, magnitude]
                // times downscaling.
                var offX = (Random.value * 2.0f - 1.0f) * _shakeMagnitude * downscaling;
                var offY = (Random.value * 2.0f - 1.0f) * _shakeMagnitude * downscaling;
                var temp = transform.position;
                temp.x += offX;
                temp.y += offY;
                transform.position = temp;
            }
            else
            {
                // Cleared only on the frame after the duration is reached, so that frame adds no
                // offset.
                _shakeEnabled = false;
            }
        }
    }

    /// <summary>
    /// Calling this during a shake restarts it from zero with the new values; a duration of 0 ends
    /// it on the next frame with no offset.
    /// </summary>
    public void Shake(float duration, float magnitude)
    {
        _shakeEnabled = true;
        _shakeDuration = duration;
        _shakeMagnitude = magnitude;
        _elapsedShakeTime = 0;
    }
}
