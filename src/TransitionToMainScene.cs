/*
 * Loads the main scene 0.1 seconds after this object starts.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using AssetBundles;

public class TransitionToMainScene : MonoBehaviour {

    // Use this for initialization
    void Start ()
    {
        // Invoke looks up the method by its name string.
        Invoke("SwitchScenes", 0.1f);
    }
	
    void SwitchScenes()
    {
        SceneManager.LoadScene("MonocleMainScene");
    }
}
