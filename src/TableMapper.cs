/*
 * Maps a pointer position over this object's collider onto the view of a second camera, so a
 * dragged object follows it there. Collider bounds are cached at Start, and each in-bounds hover
 * stores the mapped point, which card and deck placement later reuse.
 */
using UnityEngine;

public class TableMapper : MonoBehaviour, IRecievable
{
    Collider tableCollider;
    [SerializeField] Camera cam, mainCam;
    Vector3 startBounds, sizeOfTable, localMousePosition;
    Card cardEntered;
    void Start()
    {
        tableCollider = GetComponent<Collider>();
        CalculateTableVectors();
    }

    private void CalculateTableVectors()
    {
        startBounds = tableCollider.bounds.min;
        sizeOfTable = tableCollider.bounds.size;
    }

    Vector3 MapPosition()
    {
        //gets mouse world position
        return cam.ViewportToWorldPoint(new Vector3(localMousePosition.x/sizeOfTable.x, localMousePosition.y / sizeOfTable.y, 0));
    }
    public void OnAddCard(Card card)
    {
        // Places the card at the last in-bounds mapped point.
        PlayerController.Instance.PlaceObject(localMousePosition,card.gameObject);
    }
    public void OnAddDeck(Deck deck)
    {
        PlayerController.Instance.PlaceObject(localMousePosition, deck.gameObject);
        deck.uiManager.HideCanvas();
    }

    public void RePositioned(Card card, Vector3 pos)
    {
    }
    public void OnSelectedObjectHoverOverThis(GameObject selectedObject, Vector3 mousePosition)
    {
        //Mouse Position on Table
        Vector3 tablePosition = mousePosition - startBounds;
        // Only points strictly inside the x/y bounds count; z is ignored, and a hover outside them
        // keeps the last stored position.
        if (tablePosition.x > 0 && tablePosition.y > 0 && tablePosition.y < sizeOfTable.y && tablePosition.x < sizeOfTable.x)
        {
            //Mapping position to cards game board position
            localMousePosition = tablePosition;
            // For example, min (0,0), size (10,4) and mouse (5,1) give viewport (0.5,0.25).
            localMousePosition = MapPosition();
            localMousePosition.z = 0;
            selectedObject.GetComponent<IDraggable>().OnDragged(localMousePosition);
        }
    }
}
