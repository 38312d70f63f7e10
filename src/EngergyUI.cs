using UnityEngine;

/// <summary>
/// The shared energy pool ("Energy Pool Container") and the ability buttons under it, each tagged
/// with its ability and holding its own bar ("Bar Container").
/// </summary>
public class EngergyUI : MonoBehaviour {

	/// <summary>
	/// Empties the pool and every bar, and hides every ability.
	/// </summary>
	public void Initialize(){
		transform.Find("Energy Pool Container").GetComponent<EnergyPool>().energyPool = 0;
		foreach(Transform child in transform){
			if(child.GetComponent<AbilityButton>() != null){
				child.Find("Bar Container").GetComponent<EnergyPool>().energyPool = 0;
				child.gameObject.SetActive(false);
			}
		}
	}

	public void AddEnergy(){
		transform.Find("Energy Pool Container").GetComponent<EnergyPool>().energyPool++;
	}

	public void AddAbility(string name){
		foreach(Transform child in transform){
			if(child.GetComponent<AbilityButton>() != null && child.gameObject.tag == name){
				child.gameObject.SetActive(true);
			}
		}
	}

	/// <summary>
	/// Moves one unit from one EnergyPool to the other when the source holds one, then lets the
	/// story's ability choices appear or go with the new amounts.
	/// </summary>
	public void AllocateEnergy(GameObject from, GameObject to){
		EnergyPool source = from.GetComponent<EnergyPool>();
		if(source.energyPool > 0){
			source.energyPool--;
			to.GetComponent<EnergyPool>().energyPool++;
		}
		FindObjectOfType<BasicInkExample>().RefreshButtons();
	}
}
