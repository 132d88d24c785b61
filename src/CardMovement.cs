/*
 * Handles dragging a single card through the IDraggable callbacks. Selecting the card enlarges and
 * outlines it and records where it started, and dragging moves it with the pointer. Letting go
 * either hands the card to the network layer or drops it into a new set. Start must run before any
 * callback, since each one uses the cached Card.
 */
using UnityEngine;

public class CardMovement : MonoBehaviour, IDraggable
{
    private Card card;
    private bool wasInHand;
    private Vector3 offsetFromCard;
    private Vector3 originalScale;
    private Vector3 mousePressPosition;
    private Vector3 startPosition;

    void Start()
    {
        card = GetComponent<Card>();
    }

    public void OnSelected(Vector2 position)
    {
        SaveState(position);
        StopAllCoroutines();
    }

    public void OnDoubleClick()
    {
        AudioManager.PlayFlipSound();
        card.Flip();
    }

    public void OnDragged(Vector3 position)
    {
        transform.position = offsetFromCard + position;
        if (card.isInHand)
        {
            wasInHand = true;
            CardsManager.Instance.handDeck.RemoveCard(card);
        }
    }
    public void OnLetGo(Vector2 position)
    {
        AudioManager.PlayPlaceSound();
        ResetState();
        // The card stays local in offline play or when dropped below the table-height object: a
        // network card asks to be picked up, and any other card starts a new set. Above that line,
        // the card is requested onto the table.
        if (NetworkManager.Offline || position.y < NetworkManager.Instance.tableHeight.transform.position.y)
        {
            if (GetComponent<NetworkCard>() != null)
            {
                NetworkManager.Instance.RequestPickUpCard(card.cardId, card.hidden, transform.position, null);
            }
            else
            {
                CardsManager.Instance.CreateNewSet().AddCard(card);
            }
        }
        else
        {
            NetworkManager.Instance.RequestPlaceCardOnTable(card, transform.position);
        }
    }

    public void OnCancelMovement()
    {
        ResetState();
        // A card taken out of the hand during this drag is not put back at its starting spot.
        if (!wasInHand) transform.position = startPosition;
    }

    void ResetState()
    {
        transform.localScale = originalScale;
        card.ownerNameBox.SetActive(false);
        card.outLine.SetActive(false);
        // Undoes the 10-unit z pull that SaveState's offset adds while dragging.
        transform.position = new Vector3(transform.position.x, transform.position.y, 0);

    }

    void SaveState(Vector2 position)
    {
        CardsManager.Instance.HideMenus();
        if (!NetworkManager.Offline)
        {
            NetworkManager.Instance.HideMenus();
            card.ownerNameBox.SetActive(true);
        }
        card.outLine.SetActive(true);
        originalScale = transform.localScale;
        transform.localScale *= 1.1f;
        startPosition = transform.position;
        mousePressPosition = position;
        // The offset keeps the grab point under the pointer and pulls the card 10 units toward
        // negative z. For example, a card at (2,1,0) pressed at (2.5,1.2) gets an offset of
        // (-0.5,-0.2,-10).
        offsetFromCard = transform.position - Vector3.forward * 10 - mousePressPosition;
        wasInHand = false;
    }
}
