using UnityEngine;

/// <summary>
/// The hacking puzzle panel. While a hack is in progress BasicInkExample holds its text roll; the
/// panel's button ends the hack.
/// </summary>
public class HackingPuzzle : MonoBehaviour {
	public bool hackInProgress;
	public string puzzle;

	public void InitializePuzzle(string puzzle){
		this.puzzle = puzzle;
		hackInProgress = true;
	}

	public void EndHack(){
		hackInProgress = false;
		gameObject.SetActive(false);
	}
}
