/*
 * Holds inspector flags and a target transform, with no behaviour of its own.
 */
using UnityEngine;

[System.Serializable] [ExecuteInEditMode] public class EditorControl : MonoBehaviour {
	public bool bGenerate = false;
	public bool bSave = false;
	public bool bLoad = false;
	public bool bClear = false;
	public Transform target;
}
