using UnityEngine;
using UnityEngine.UI;
using TMPro;

/// <summary>
/// Text and button prefabs for each look (meatspace, cyberspace, mud, and the psionic and bionic
/// ability choices); BasicInkExample swaps between them.
/// </summary>
public class PrefabIndexer : MonoBehaviour {
	public TextMeshProUGUI meatText;
	public TextMeshProUGUI cyberText;
	public TextMeshProUGUI mudText;

	public Button meatButton;
	public Button cyberButton;
	public Button mudButton;
	public Button psionicButton;
	public Button bionicButton;
}
