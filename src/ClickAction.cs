/*
 * Raises onClicked on every pointer click on this object; without subscribers, clicks do nothing.
 */
using UnityEngine;
using System;
using UnityEngine.EventSystems;

public class ClickAction : MonoBehaviour, IPointerClickHandler
{
    public event Action onClicked;

    public void OnPointerClick(PointerEventData eventData)
    {
        if (onClicked != null)
            onClicked();
    }
}
