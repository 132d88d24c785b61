using UnityEngine;

/// <summary>
/// Reads the pointer each frame: a press picks the nearest IDraggable under it (a second press on it
/// in time is a double-click), a held pointer drags it over the IRecievables, and a release drops it
/// on the one under the pointer or lets it go.
/// </summary>
public class PlayerController : MonoBehaviour
{
    public static PlayerController Instance;
    public GameObject selectedObject;
    [SerializeField] private float doubleClickTime = 0.3f;

    bool paused;
    GameObject lastPressed;
    float lastPressTime;

    void Awake()
    {
        Instance = this;
    }

    public void PauseControls()
    {
        paused = true;
    }

    public void ResumeControls()
    {
        paused = false;
    }

    /// <summary>
    /// Puts obj at position and drops it there, as if the player had released it at that point.
    /// </summary>
    public void PlaceObject(Vector3 position, GameObject obj)
    {
        obj.transform.position = position;
        Drop(obj, RecievableUnder(Camera.main.WorldToScreenPoint(position), obj), position);
    }

    void Update()
    {
        if (paused) return;
        Vector3 point = Camera.main.ScreenToWorldPoint(Input.mousePosition);
        point.z = 0;
        if (Input.GetMouseButtonDown(0))
        {
            Press(point);
        }
        else if (selectedObject != null && Input.GetMouseButton(0))
        {
            selectedObject.GetComponent<IDraggable>().OnDragged(point);
            IRecievable recievable = RecievableUnder(Input.mousePosition, selectedObject);
            if (recievable != null) recievable.OnSelectedObjectHoverOverThis(selectedObject, point);
        }
        else if (selectedObject != null)
        {
            GameObject dropped = selectedObject;
            selectedObject = null;
            Drop(dropped, RecievableUnder(Input.mousePosition, dropped), point);
        }
    }

    RaycastHit[] HitsUnder(Vector3 screenPoint)
    {
        return Physics.RaycastAll(Camera.main.ScreenPointToRay(screenPoint));
    }

    void Press(Vector3 point)
    {
        foreach (RaycastHit hit in HitsUnder(Input.mousePosition))
        {
            IDraggable draggable = hit.collider.GetComponent<IDraggable>();
            if (draggable == null) continue;
            GameObject pressed = hit.collider.gameObject;
            if (pressed == lastPressed && Time.time - lastPressTime < doubleClickTime)
            {
                lastPressed = null;
                draggable.OnDoubleClick();
                return;
            }
            lastPressed = pressed;
            lastPressTime = Time.time;
            selectedObject = pressed;
            draggable.OnSelected(point);
            return;
        }
    }

    // The nearest IRecievable under the screen point that is not the object or inside it.
    IRecievable RecievableUnder(Vector3 screenPoint, GameObject obj)
    {
        foreach (RaycastHit hit in HitsUnder(screenPoint))
        {
            if (hit.transform.IsChildOf(obj.transform)) continue;
            IRecievable recievable = hit.collider.GetComponent<IRecievable>();
            if (recievable != null) return recievable;
        }
        return null;
    }

    void Drop(GameObject dropped, IRecievable recievable, Vector3 point)
    {
        IDraggable draggable = dropped.GetComponent<IDraggable>();
        Card card = dropped.GetComponent<Card>();
        Deck deck = dropped.GetComponent<Deck>();
        if (recievable == null || (card == null && deck == null))
        {
            draggable.OnLetGo(point);
        }
        else if (card != null && card.transform.parent != null && card.transform.parent.parent == ((Component)recievable).transform)
        {
            // Dropped back where it sits: its own deck, or the hand it came from.
            draggable.OnCancelMovement();
            recievable.RePositioned(card, point);
        }
        else if (card != null)
        {
            recievable.OnAddCard(card);
        }
        else
        {
            recievable.OnAddDeck(deck);
        }
    }
}
