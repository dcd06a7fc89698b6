/*
 * Camera post effect that flashes the screen. Flash() enables the component and resets its timers,
 * Update computes an intensity each frame and writes it to a material built from the
 * Hidden/FlashFX shader, and OnRenderImage renders through that material only while a flash is
 * running. With a frequency of zero the intensity fades linearly; otherwise it jumps to new random
 * values at that interval and fades out over the last quarter. When the duration runs out the
 * component disables itself.
 */
using UnityEngine;

[RequireComponent(typeof(Camera))]
public class FlashEffect : MonoBehaviour
{
    /// <summary>
    /// Used only as the default; Flash overwrites it.
    /// </summary>
    private float _flashDuration = 0.2f;
    private float _flashIntensity;
    private bool _isFlashing;
    private float _elapsedFlashTime;
    private float _flashFrequency;
    private float _elapsedFlickeringTime;
    private float _flickerValue;
    private Material _material;

    public void Start()
    {
        var shader = Shader.Find("Hidden/FlashFX");
        // The material is made once in Start, so Start has to have run before a flash is rendered.
        _material = new Material(shader);
    }
    
    public void Update()
    {
        if (_isFlashing)
        {
            if (_elapsedFlashTime < _flashDuration)
            {
                _elapsedFlashTime += Time.deltaTime;

                var envelope = _elapsedFlashTime / _flashDuration;
                var flash = 0.0f;
                
                if (_flashFrequency > 0) {
                    _elapsedFlickeringTime -= Time.deltaTime;
                    
                    // Same curve as the camera shake: 1 up to 75% of the duration, falling to 0 at
                    // the end.
                    var downscaling = 1.0f - (Mathf.Clamp(4.0f * envelope - 3.0f, 0.0f, 1.0f));
                    // Between flicker ticks the last random value is reused, scaled by intensity
                    // and the current downscaling.
                    flash = _flickerValue;
                    
                    // A new random value is drawn only while envelope is below 0.775 (4e-3 > 0.9)
                    // and the interval countdown has run out, e.g. frequency 0.05 draws about
                    // every 0.05 s; after that the last value just fades.
                    if (downscaling > 0.9f && _elapsedFlickeringTime <= 0f) {
                        flash = _flickerValue = Random.value;
                        _elapsedFlickeringTime = _flashFrequency;
                    }
                    flash *= _flashIntensity * downscaling;
                }
                else
                {
                    // Linear fade from full intensity to 0, e.g. intensity 1 at envelope 0.5 gives
                    // 0.5.
                    flash = _flashIntensity - _flashIntensity * envelope;
                }

                _material.SetFloat("_FlashIntensity", flash);
            }
            else
            {
                _isFlashing = false;
                // Disabling stops Update until the next Flash call; with _isFlashing false the
                // frame is copied unchanged.
                this.enabled = false;
            }
        }
    }

    public void OnRenderImage(RenderTexture source, RenderTexture destination)
    {
        if (_isFlashing)
        {
            Graphics.Blit(source, destination, _material);
        }
        else
        {
            Graphics.Blit(source, destination);
        }
    }

    public void Flash(float duration, float intensity, float frequency)
    {
        this.enabled = true;
        _isFlashing = true;
        _flashDuration = duration;
        _flashIntensity = intensity;
        _elapsedFlashTime = 0;
        _flashFrequency = frequency;
        // Zeroing the countdown makes the first flickering frame draw a fresh random value.
        _elapsedFlickeringTime = 0;
    }
}
