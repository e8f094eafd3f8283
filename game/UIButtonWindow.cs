/*
 * On a left mouse release over this object, waits the optional delay, optionally hides every
 * panel, then applies the chosen open, close or toggle to each listed panel through the shared
 * UIBase instance.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

// A simple button swith script to open/close level UI elements
// name of the element must be unique (ie, "inputMenu" not "menu").

[System.Serializable]
public enum WinAction{Open, Close, Toggle}

[System.Serializable] public class UIButtonWindow : MonoBehaviour {
	public WinAction action = WinAction.Toggle;
	public string[] windows;
	public bool bCloseOthers = true;
	public float delay;
	
	public void OnMouseOver() {
		if(Input.GetMouseButtonUp(0))StartCoroutine(Action());
	}
 
    public IEnumerator Action() {
	// Nothing happens until some UIBase has run Awake.
	if(UIBase.uiBase) {
		if(delay > 0) yield return new WaitForSeconds(delay);
		// With bCloseOthers set, Toggle always ends up opening, because CloseAll has just hidden
		// the target.
		if(bCloseOthers) UIBase.uiBase.CloseAll();
		
		foreach(string s in windows){			
			if(action == WinAction.Open) UIBase.uiBase.Open(s);
			if(action == WinAction.Close) UIBase.uiBase.Close(s);
			if(action == WinAction.Toggle) UIBase.uiBase.Toggle(s);
		}
	}
	}
}
