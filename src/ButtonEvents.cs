/*
 * Plays interface sounds for a button: hovering calls the AudioController's mouse-over handler and
 * pressing calls its click handler. Start looks up both references.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class ButtonEvents : MonoBehaviour, IPointerEnterHandler, IPointerDownHandler
{
    public AudioController audioController;
    public Button me;

    private void Start()
    {
        audioController = FindObjectOfType<AudioController>();
        me = gameObject.GetComponent<Button>();
    }

    public void OnPointerEnter(PointerEventData eventData)
    {
        audioController.TaskMouseOver();
    }

    public void OnPointerDown(PointerEventData eventData)
    {
        audioController.TaskOnClick();
    }
}
