using System;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// Sits on a Slider and raises EndDrag with its value once the pointer is released, so a change
/// is acted on once per drag rather than on every step.
/// </summary>
public class Slider_EndEvent : MonoBehaviour, IPointerUpHandler
{
    public event Action<float> EndDrag;

    /// <summary>
    /// The event data is not read, so callers may pass null to raise the event themselves.
    /// </summary>
    public void OnPointerUp(PointerEventData eventData)
    {
        EndDrag?.Invoke(GetComponent<Slider>().value);
    }
}
