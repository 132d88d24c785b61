/*
 * Handles dragging a deck and receiving cards or decks dropped onto it. Selection lifts the deck,
 * hides its UI and records the grab offset. Release restores that state, then uses the deck's
 * height and whether it is networked to choose a pickup, place or update request. Drops merge
 * locally for plain objects and go through network requests for networked ones.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class DeckMovement : MonoBehaviour, IDraggable, IRecievable
{
    Deck deck;
    Vector3 offsetFromDeck;
    Vector3 mousePressPosition;

    void Awake()
    {
        deck = GetComponent<Deck>();
    }

    public void OnSelected(Vector2 position)
    {
        SaveState(position);
    }

    public void OnDoubleClick()
    {
        Debug.Log("doubleClicked deck? :3 weird.. wasn't supposed to happen.");
    }

    public void OnDragged(Vector3 position)
    {
        // Adds the grab offset saved in SaveState, so the deck keeps its place under the pointer
        // instead of snapping its centre to it.
        transform.position = offsetFromDeck + position;
    }

    public void OnLetGo(Vector2 position)
    {
        AudioManager.PlayPlaceSound();
        ResetState();

        // Offline, or below the table line, counts as the hand area: a networked deck there is
        // requested into the hand, and a local one needs nothing. Above the line, a local deck is
        // sent to the table as new, and a networked one is resent with its new position.
        if ((NetworkManager.Offline || transform.position.y < NetworkManager.Instance.tableHeight.transform.position.y))
        {
            if (GetComponent<NetworkDeck>() != null)
            {
                NetworkManager.Instance.RequestPickUpDeck(deck.deckId, transform.position);
                return;
            }
        }
        else
        {
            if (GetComponent<NetworkDeck>() == null)
            {
                NetworkManager.Instance.RequestPlaceDeckOnTable(deck, transform.position);
                return;
            }
            NetworkManager.Instance.RequestUpdateDeck((NetworkDeck)deck, transform.position);
        }
    }

    public void OnCancelMovement()
    {
        ResetState();
    }

    /// <summary>
    /// Undoes SaveState: re-enables the collider, sets scale back to 1 and local z to 0, and shows
    /// the deck UI.
    /// </summary>
    void ResetState()
    {
        GetComponent<Collider>().enabled = true;
        transform.localScale = Vector3.one;
        transform.localPosition = new Vector3(transform.localPosition.x, transform.localPosition.y, 0);
        if (deck != null)
        {
            deck.uiManager.ShowCanvas();
        }
    }

    void SaveState(Vector2 position)
    {
        // With its collider off, the dragged deck no longer blocks raycasts aimed at what lies
        // beneath it. It also grows by 10% and moves 10 units along local -z.
        GetComponent<Collider>().enabled = false;
        transform.localScale *= 1.1f;
        mousePressPosition = position;
        transform.localPosition -= Vector3.forward * 10;
        deck.uiManager.HideCanvas();
        offsetFromDeck = transform.position - mousePressPosition;
        if (deck != null)
        {
            deck.ShowSelection();
        }
    }

    public void OnAddCard(Card card)
    {
        AudioManager.PlayPlaceSound();
        


        // A local card is always added here. If this deck is networked, the whole deck is then
        // resent; otherwise a networked card dropped on it becomes a pickup request instead.
        if (card.GetComponent<NetworkCard>() == null)
        { 
            deck.AddCard(card); //adding a usual card
        }
        if(GetComponent<NetworkDeck>() != null)
        {
            deck.AddCard(card);
            NetworkManager.Instance.RequestUpdateDeck((NetworkDeck)deck, transform.position);
        }
        else
        if(card.GetComponent<NetworkCard>() != null)
        {
            NetworkManager.Instance.RequestPickUpCard(card.cardId, card.hidden, card.transform.position);
        }

    }

    /// <summary>
    /// Follows the same rules as OnAddCard, but for a whole deck dropped onto this one.
    /// </summary>
    public void OnAddDeck(Deck deck)
    {
        AudioManager.PlayPlaceSound();
        
        if (deck.GetComponent<NetworkDeck>() == null)
        {
            this.deck.AddDeck(deck);
        }
        if (GetComponent<NetworkDeck>() != null && deck != null)
        {
            this.deck.AddDeck(deck);
            NetworkManager.Instance.RequestUpdateDeck((NetworkDeck)this.deck, transform.position);
        }
        else
        if (deck.GetComponent<NetworkDeck>() != null)
        {
            NetworkManager.Instance.RequestPickUpDeck(deck.deckId, deck.transform.position);
        }
    }

    public void RePositioned(Card card,Vector3 position)
    {
        
    }

    public void OnSelectedObjectHoverOverThis(GameObject selectedObject, Vector3 mousePosition)
    {
        
    }
}
