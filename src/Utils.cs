/*
 * Adds array extension methods and shortcuts that call components on the main camera.
 */
using System;
using UnityEngine;

public static class Utils
{
    public static T[] RemoveAt<T>(this T[] source, int index)
    {
        // Example: a length-4 source with index 1 copies element 0, then elements 2 and 3 into
        // positions 1 and 2.
        var finalArray = new T[source.Length - 1];

        if(index > 0)
        {
            Array.Copy(source, 0, finalArray, 0, index);
        }

        // Index 0 skips the first copy and the last index skips this one.
        if(index < source.Length - 1)
        {
            Array.Copy(source, index + 1, finalArray, index, source.Length - index - 1);
        }

        return finalArray;
    }

    public static T[] Resize<T>(this T[] source, int newSize)
    {
        // Sizes below 1 return the original array itself, not a copy.
        if (newSize < 1)
        {
            return source;
        }

        var finalArray = new T[newSize];

        // Growing leaves the extra slots at their default value; shrinking drops the tail.
        Array.Copy(source, finalArray, Math.Min(newSize, source.Length));

        return finalArray;
    }

    public static void ShakeCamera(float duration, float magnitude)
    {
        var camera = Camera.main;
        // The main camera must carry a CameraController, and Flash needs a FlashEffect the same
        // way.
        var cameraController = camera.GetComponent<CameraController>();
        cameraController.Shake(duration, magnitude);
    }

    public static void LogOnlyInDebug(string message)
    {
        // isDebugBuild is true in the editor and in development builds.
        if(Debug.isDebugBuild)
            Debug.Log(message);
    }

    public static void Flash(float duration, float intensity, float frequency)
    {
        var camera = Camera.main;
        var flashEffect = camera.GetComponent<FlashEffect>();
        flashEffect.Flash(duration, intensity, frequency);
    }
}
