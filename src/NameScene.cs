/*
 * Shows the active scene name and the LoadingManager scene fields in the attached Text every
 * frame.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class NameScene : MonoBehaviour 
{	
	UnityEngine.UI.Text txt;
	int num = 0;
	
	void Awake()
	{
		txt = GetComponent<UnityEngine.UI.Text>();
	}
	
	void Start () {
		
	}
	
	void Update ()
	{
		txt.text = SceneManager.GetActiveScene().name + " " + LoadingManager.LoadingScreenSceneName + " " + LoadingManager._sceneToLoad;
	}
}
