/*
 * Holds an energy amount that ability choices compare against their cost.
 */
using UnityEngine;

public class EnergyPool : MonoBehaviour {
	public int energyPool;

}
