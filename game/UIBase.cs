/*
 * Keeps one shared instance that, when enabled, collects every child object tagged "UI" and hides
 * them all, then opens, closes or toggles them by matching object name. Each frame the attached
 * audio listener is switched on only while OnGUI is true, and CloseOthers and CloseAll clear that
 * flag. Switching the loading screen sets its animator "on" flag and resets time scale to 1;
 * switching it off also closes every panel.
 */
using UnityEngine;
using UnityScript.Lang;

[System.Serializable] public class UIBase : MonoBehaviour {
	public Animator loadingScreen;
	public float loadingDelay = 2F;
	public GameObject[] UIElements = null;
	public bool OnGUI = false;
	private float delay;
	private AudioListener listener;
	public static UIBase uiBase;
	
	public void Awake() {
		uiBase = this;
        listener = (AudioListener) transform.GetComponent(typeof(AudioListener));
	}
	
	public void Update(){
		if(listener) listener.enabled = OnGUI;
	}
	
    public void OnEnable() {
        // Children must be gathered first so that CloseAll has a filled array to hide.
        GetChildren();
    	CloseAll();
	}

    public void GetChildren() {
        Transform[] children = GetComponentsInChildren<Transform>(true);
		var t = new Array();
		foreach(Transform tf in children) if(tf.tag == "UI") t.Add(tf.gameObject);
		// The root's own transform is included by GetComponentsInChildren, so this object is
		// listed too if it is tagged "UI".
		UIElements = (GameObject[])t.ToBuiltin(typeof(GameObject));
	}
	
	public void Open(string name) {
		// Every element with a matching name is activated, so duplicate names open together.
		for(int i = 0; i < UIElements.Length ; i++)
			if(name == UIElements[i].name)
				UIElements[i].SetActive(true);

	}
	
	// close all windows for empty name "", close specific one for provided name
	public void Close(string name) {
		for(int i = 0; i < UIElements.Length ; i++)
			if(name == UIElements[i].name || name == "")
				UIElements[i].SetActive(false);
	}
	
	public void Toggle(string name) {
		bool on = false;
		for(int i = 0; i < UIElements.Length ; i++) {
			if(name == UIElements[i].name) {
				on = !UIElements[i].activeSelf;
				UIElements[i].SetActive(on);
			}
		}
	}
	
	public void CloseOthers(string name) {
		for(int i = 0; i < UIElements.Length ; i++) {
			if(name != UIElements[i].name) UIElements[i].SetActive(false);
		}
		OnGUI = false;
	}

	public void CloseAll() {
		for(int i = 0; i < UIElements.Length ; i++)
			UIElements[i].SetActive(false);
		OnGUI = false;
	}
	
	public void ToggleLoadingScreen(bool on) {
		if(loadingScreen) loadingScreen.SetBool("on", on);
        Time.timeScale = 1;
		if(!on) CloseAll();
	}
}
