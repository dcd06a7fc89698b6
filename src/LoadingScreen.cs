/*
 * Starts an asynchronous scene load and, once per frame until it completes, records its progress
 * as a whole percentage.
 */
using UnityEngine;
using System.Collections;

public class LoadingScreen : MonoBehaviour
{
    private int _loadProgress;

    public void Awake()
    {
        _loadProgress = 0;      
    }

    public void LoadLevel(string levelToLoad)
    {
        StartCoroutine(LoadLevelCo(levelToLoad));
    }

    IEnumerator LoadLevelCo(string levelToLoad)
    {
        AsyncOperation async = Application.LoadLevelAsync(levelToLoad);

        while(!async.isDone)
        {
            // progress runs from 0 to 1, so 0.5 is stored as 50.
            _loadProgress = (int)(async.progress * 100);
            yield return null;
        }
    }
}
