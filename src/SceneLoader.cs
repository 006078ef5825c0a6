/*
 * Each time it is enabled, waits delay seconds and then starts loading scene sceneID
 * asynchronously.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

public class SceneLoader : MonoBehaviour
{
    public float delay;
    public int sceneID = 2;
    private void OnEnable()
    {
        StartCoroutine(loadScene());
    }
    IEnumerator loadScene()
    {
        // WaitForSeconds counts scaled time, so a time scale of zero holds the load back.
        yield return new WaitForSeconds(delay);
        SceneManager.LoadSceneAsync(sceneID);
    }
}
