/*
 * After waiting one frame, registers the unit in a shared list, gathers this object and all its
 * descendants, and raises each sprite's sorting order by the unit's placement number, so
 * later-placed units sort higher.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityScript.Lang;

[System.Serializable] public class SortParts : MonoBehaviour {
	public int index = 0;
	public Array renderers = new Array();
	public Array transforms = new Array();
	public static Array Units = new Array();// holds a list of all units order of placement into the unit system
	
	public IEnumerator Start () {
		yield return null;
		Units.Add(this);
		// The count is read after adding, so the first unit gets 1 and the second gets 2.
		index = Units.length;
		getChildren(transform);
		getRenders();
		Sort();
	}

	public void getChildren(Transform target) {
		transforms.Add(target);
		foreach(Transform t in target) {
			getChildren(t);
		}
	}

	public void getRenders() {
		foreach(Transform t in transforms) {	
			SpriteRenderer sprite = (SpriteRenderer) t.GetComponent(typeof(SpriteRenderer));
			if(sprite) renderers.Add(sprite);
		}
	}
	
	public void Sort() {
		foreach(SpriteRenderer r in renderers) {
			r.sortingOrder += index;
		}
	}
}
