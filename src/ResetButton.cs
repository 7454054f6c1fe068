/*
 * Wraps Model.Reset in a public instance method that UI events can call.
 */
using UnityEngine;

public class ResetButton : MonoBehaviour {

	public void MurderAllCats() {
		Model.Reset();
	}
}
