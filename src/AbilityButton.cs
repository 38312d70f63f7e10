/*
 * Lets the player move energy between a shared pool and this button's own bar using mouse clicks.
 * Start finds the EngergyUI and both containers, then wires the two UnityEvents to LeftClick and
 * RightClick. OnPointerClick fires the event that matches the mouse button. Each click calls
 * AllocateEnergy, then tints the button with its highlighted color while its bar's EnergyPool is
 * above zero.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using UnityEngine.EventSystems;

public class AbilityButton : MonoBehaviour, IPointerClickHandler, IPointerEnterHandler
{
    private EngergyUI energyUI;
    public GameObject barContainer;
    public GameObject energyPoolContainer;
    public UnityEvent leftClick;
    public UnityEvent rightClick;
    /// <summary>
    /// origColors is read once in Start and never changed, so both tint branches restore from it;
    /// newColors is the working copy written back to the Button.
    /// </summary>
    private ColorBlock origColors;
    private ColorBlock newColors;

    public AudioController audioController;

    public Button me;

    void Start()
    {

        energyUI = FindObjectOfType<EngergyUI>();
        barContainer = gameObject.transform.Find("Bar Container").gameObject;
        energyPoolContainer = energyUI.gameObject.transform.Find("Energy Pool Container").gameObject;
        leftClick.AddListener(LeftClick);
        rightClick.AddListener(RightClick);

        origColors = GetComponent<Button>().colors;
        newColors = GetComponent<Button>().colors;
        audioController = FindObjectOfType<AudioController>();
        me = gameObject.GetComponent<Button>();
        
    }

    public void OnPointerClick(PointerEventData eventData)
    {
        if (eventData.button == PointerEventData.InputButton.Left)
        {
            leftClick.Invoke();
        }
        else if (eventData.button == PointerEventData.InputButton.Right)
        {
            rightClick.Invoke();
        }
    }

    public void LeftClick()
    {
        // A left click passes the pool first and the bar second; RightClick swaps the order.
        energyUI.AllocateEnergy(energyPoolContainer, barContainer);

        if (barContainer.GetComponent<EnergyPool>().energyPool > 0)
        {
            newColors.normalColor = origColors.highlightedColor;
            GetComponent<Button>().colors = newColors;

            // Turning the Button off and on makes it reapply its state colors, so the new normal
            // color shows at once.
            GetComponent<Button>().enabled = false;
            GetComponent<Button>().enabled = true;
        }
        else
        {
            newColors.normalColor = origColors.normalColor;
            GetComponent<Button>().colors = newColors;

            GetComponent<Button>().enabled = false;
            GetComponent<Button>().enabled = true;
        }

    }

    public void RightClick()
    {
        energyUI.AllocateEnergy(barContainer, energyPoolContainer);

        if (barContainer.GetComponent<EnergyPool>().energyPool > 0)
        {
            newColors.normalColor = origColors.highlightedColor;
            GetComponent<Button>().colors = newColors;

            GetComponent<Button>().enabled = false;
            GetComponent<Button>().enabled = true;
        }
        else
        {
            newColors.normalColor = origColors.normalColor;
            GetComponent<Button>().colors = newColors;

            GetComponent<Button>().enabled = false;
            GetComponent<Button>().enabled = true;
        }
    }

        public void OnPointerEnter(PointerEventData eventData)
    {
        // The hover sound "Boop" plays only when "Beep" is not already playing.
        audioController.TaskMouseOver();
    }


}
