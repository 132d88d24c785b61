/*
 * Acts as a drop target for one other player: cards or decks dropped on it go to that player
 * through NetworkManager.Instance. Instantiate must run first, since it stores the player id every
 * handler sends and fills the name and card-count labels.
 */
using UnityEngine.UI;
using UnityEngine;

public class PlayerReciever : MonoBehaviour, IRecievable
{
    PlayerData playerData;
    [SerializeField]
    Text nameBox;
    [SerializeField]
    Text cardsNumberBox;
    public void Instantiate(PlayerSyncData player)
    {
        playerData = new PlayerData { playerID = player.id, playerName = player.name };

        nameBox.text = player.name;
        cardsNumberBox.text = "Cards: " + player.cardCount;
    }

    public void OnAddCard(Card card)
    {
        // A hand card without a NetworkCard is wrapped in a new set and sent whole; a table card
        // is passed as a request by its id and hidden state.
        if(card.GetComponent<NetworkCard>()==null)
        {
            Deck deck=CardsManager.Instance.CreateNewSet();
            deck.AddCard(card);
            NetworkManager.Instance.SendDeck(deck, playerData.playerID);
            return;
        }
        NetworkManager.Instance.RequestPassCard(card.cardId,card.hidden, playerData.playerID);
    }

    public void OnAddDeck(Deck deck)
    {
        // Same split as OnAddCard: a local deck is sent directly, a table deck is requested by
        // deckId.
        if (deck.GetComponent<NetworkDeck>() == null)
        {
            NetworkManager.Instance.SendDeck(deck, playerData.playerID);
            return;
        }
        NetworkManager.Instance.RequestPassDeck(deck.deckId, playerData.playerID);
    }

    public void OnSelectedObjectHoverOverThis(GameObject selectedObject, Vector3 mousePosition)
    {

    }

    public void RePositioned(Card card, Vector3 position)
    {
        
    }
}
