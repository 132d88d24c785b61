/*
 * Abstract base for the table's network layer, reached through the static Instance: subclasses
 * implement SendDeck and the Request methods, while the helpers here rebuild table state from
 * received SharedDeck and SharedCard data. Cards for the table are created as NetworkCards in
 * NetworkDecks, and FlipCard, RemoveCard and RemoveSet search the decks list by id; cards for the
 * player go to CardsManager's hand deck. Before a table card or deck is rebuilt, a card or deck
 * with the same id is cleared first, and a false state is applied with FlipSync so no new request
 * is sent. Packet, SharedDeck and SharedCard are serializable so JsonUtility can carry them.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Linq;

public abstract class NetworkManager : MonoBehaviour
{
    [SerializeField] private GameObject playerPrefab;
    [SerializeField] private List<Transform> spawnPoints;
    [SerializeField] public Transform tableHeight;

    public static bool Offline = true;
    public List<NetworkDeck> decks;
    protected Queue<string> messageStream = new Queue<string>();
    protected List<PlayerReciever> playerList = new List<PlayerReciever>();
    public Dictionary<string, PlayerData> usersData = new Dictionary<string, PlayerData>();
    public static PlayerData myData;
    protected bool readingMessage = false;
    public static bool flipAlert = false;
    // Set while DistributeCards deals a deck, so a shared deck's split is not put on the table.
    public bool distributing = false;

    protected NetworkManager() { }

    public static NetworkManager Instance;

    public abstract void SendDeck(Deck deck, string toUser);

    public abstract void RequestPlaceCardOnTable(Card card, Vector3 position);
    public abstract void RequestPlaceDeckOnTable(Deck deck, Vector3 position);
    public abstract void RequestUpdateDeck(NetworkDeck deck, Vector3 position);

    public abstract void RequestPickUpCard(int cardId, bool state, Vector3 position, string client = null);
    public abstract void RequestPickUpDeck(int deckId, Vector3 position, string client = null);

    public abstract void RequestPassCard(int cardId, bool state, string client = null, string sender = null);
    public abstract void RequestPassDeck(int deckId, string client = null, string sender = null);

    public abstract void FlipCardRequest(int cardId, bool newState, string senderId = null);

    public abstract void RequestRemoveCard(int cardId);
    public abstract void RequestRemoveDeck(int deckIndex);

    protected void UpdateUsersUI(List<PlayerSyncData> playersData)
    {
        foreach (PlayerReciever player in playerList)
        {
            Destroy(player.gameObject);
        }
        playerList.Clear();
        int c = 0;
        if (playersData != null)
        {
            foreach (var data in playersData)
            {
                // The local user gets no marker; each other player takes the next spawn point, so
                // spawnPoints needs at least as many entries as there are other players.
                if (data.id != OfflineNetwork.NetworkManager.userDetails.id)
                {
                    PlayerReciever player = Instantiate(playerPrefab, spawnPoints[c]).GetComponent<PlayerReciever>();
                    player.Instantiate(data);
                    playerList.Add(player);
                    c++;
                }
            }
        }
    }

    public virtual void DistributeCards(Deck deck, bool rightSpawn)
    {
        int connectedClients = usersData.Count;
        // With no users known the deck is only halved locally: 52 cards leave 26 in each part.
        if(connectedClients <= 0)
        {
            deck.Split(deck.deck.Count/2, rightSpawn);
            return;
        }
        SharedDeck sharedPack = new SharedDeck();
        List<string> playerKeys = new List<string>();
        foreach (var item in usersData)
        {
            playerKeys.Add(item.Key);
        }
        distributing = true;
        foreach (var key in playerKeys)
        {
            if (key != myData.playerID)
            {
                // Each other player receives Count / connectedClients of what is left, and the
                // count drops after each, so the local player keeps the rest. With 12 cards and
                // three users including this one: 12/3 = 4 goes to one, 8/2 = 4 to the other, and
                // 4 stay.
                Deck share = deck.Split(deck.deck.Count / connectedClients, true);
                // Split returns null when the share would be empty or the whole deck, e.g. 2 cards
                // among 3 users gives 0; nothing is sent, but the count still drops.
                if (share != null)
                {
                    SendDeck(share, key);
                    Debug.Log(share.deck.Count);
                }
                connectedClients--;
            }
        }
        distributing = false;
        // Every table then shows what is left of a shared deck.
        if (deck is NetworkDeck sharedDeck) RequestUpdateDeck(sharedDeck, deck.transform.position);
    }
    public void HideMenus()
    {
        foreach (var deck in decks)
        {
            deck.uiManager.HideCanvas();
        }
    }
    public virtual void SeenCard()
    {
        SendLog(myData.playerName + " has seen a card");
    }
    public void SendLog(string log, List<PlayerSyncData> playersData = null)
    {
        // The log reaches every client as a JSON Packet.
        OfflineNetwork.NetworkManager.SendToAllClients(JsonUtility.ToJson(new Packet
        {
            code = NetworkCode.Log,
            log=log,
            usersConnected = playersData
        }));
    }
    protected virtual void CardOnTable(SharedCard sharedCard, int index)
    {
        RemoveCard(sharedCard.id);
        NetworkCard card =  CardsManager.Instance.CreateNetCardWithId(sharedCard.id, sharedCard.owner);
        NetworkDeck networkDeck = CardsManager.Instance.CreateNewNetworkSet(index);
        networkDeck.AddCard(card);
        card.transform.localRotation = Quaternion.Euler(Vector3.forward * sharedCard.rotAngle);
        if (!sharedCard.state)
        {
            card.FlipSync();
        }
    }

    protected void PlaceDeckOnTable(SharedDeck sharedDeck)
    {
        // A deck with the same id is removed first, so the received one replaces it; the loop
        // stops right after, as RemoveSet changes decks.
        foreach (var deck in decks)
        {
            if(deck.deckId == sharedDeck.index)
            {
                RemoveSet(sharedDeck.index);
                break;
            }
        }
        NetworkDeck networkDeck = CardsManager.Instance.CreateNewNetworkSet(sharedDeck.index);
        // More than one card goes through AddingSharedDeck; otherwise pack[0] is read, so the pack
        // must hold at least one card.
        if (sharedDeck.pack.Count > 1)
        {
            networkDeck.AddingSharedDeck(sharedDeck);
        }
        else
        {
            RemoveCard(sharedDeck.pack[0].id);
            NetworkCard card = CardsManager.Instance.CreateNetCardWithId(sharedDeck.pack[0].id, sharedDeck.pack[0].owner);
            networkDeck.AddCard(card);
            card.transform.localRotation = Quaternion.Euler(Vector3.forward * (sharedDeck.pack[0].rotAngle));
            if (!sharedDeck.pack[0].state)
            {
                card.FlipSync();
            }
        }
        networkDeck.transform.position = sharedDeck.pos;
    }

    protected void RecieveDeck(SharedDeck deck)
    {
        foreach (var sharedCard in deck.pack)
        {
            // Hand cards are made as the local player's own, and a false state calls Flip on the
            // new card rather than FlipSync.
            Card card = CardsManager.Instance.CreateCardWithId(sharedCard.id, myData.playerName);
            CardsManager.Instance.handDeck.AddNewCard(card);
            if (!sharedCard.state)
            {
                card.Flip();
            }
        }
    }
    protected void RecieveCard(SharedCard sharedCard)
    {
        Card card = CardsManager.Instance.CreateCardWithId(sharedCard.id, myData.playerName);
        CardsManager.Instance.handDeck.AddNewCard(card);
        if (!sharedCard.state)
        {
            card.Flip();
        }
    }

    protected void RecieveAndPlaceDeck(SharedDeck deck)
    {
        Deck newDeck = CardsManager.Instance.CreateNewSet();
        foreach (var sharedCard in deck.pack)
        {
            Card card = CardsManager.Instance.CreateCardWithId(sharedCard.id, myData.playerName);
            // Cards join the new deck without being parented; the deck is then handed to
            // PlayerController.PlaceObject at the received position.
            newDeck.AddCardWithNoParent(card);
            if (!sharedCard.state)
            {
                card.Flip();
            }
        }
        newDeck.transform.localPosition = deck.pos;
        PlayerController.Instance.PlaceObject(deck.pos, newDeck.gameObject);
    }
    protected void FlipCard(int cardId, bool newState)
    {
        foreach (var deck in decks)
        {
            // The cast assumes table decks hold only NetworkCards. newState is the hidden state
            // that the sender saw, so a card already turned from it stays as it is.
            foreach (NetworkCard card in deck.deck)
            {
                if (cardId == card.cardId && card.hidden == newState) 
                {
                    card.FlipSync();
                }
            }
        }
    }

    public void RemoveCard(int cardId)
    {
        foreach (var network in decks)
        {
            foreach (NetworkCard card in network.deck)
            {
                if (cardId == card.cardId)
                {
                    card.GiveAwayCard();
                    return;
                }
            }
        }
    }
    public void RemoveSet(int deckID)
    {
        foreach (var network in decks)
        {
            // break matters here: RemoveSet(NetworkDeck) takes the deck out of decks, and
            // continuing the foreach over the changed list would throw.
            if (network.deckId == deckID)
            {
                RemoveSet(network);
                break;
            }
        }
    }

    public void RemoveSet(NetworkDeck deck)
    {
        decks.Remove(deck);
        // Deactivated at once because Destroy only takes effect at the end of the frame.
        deck.gameObject.SetActive(false);
        Destroy(deck.gameObject);
    }
}

/// <summary>
/// Each message is one Packet; SendLog fills only code, log and usersConnected and leaves the rest
/// at their defaults.
/// </summary>
[System.Serializable]
public class Packet
{
    public NetworkCode code;
    public ClientRequest request;
    public string log;
    public SharedDeck sharedDeck;
    public SharedCard card;
    public List<SharedDeck> AllDecks=new List<SharedDeck>();
    public List<PlayerSyncData> usersConnected = new List<PlayerSyncData>(); 
    public string senderId;
    public string recieverId;
    public bool flipNotification;
}

[System.Serializable]
public class SharedDeck
{
    public Vector3 pos;
    /// <summary>
    /// Matched against NetworkDeck.deckId when the deck is placed or replaced.
    /// </summary>
    public int index;
    public List<SharedCard> pack = new List<SharedCard>();
}

[System.Serializable]
public class SharedCard
{
    public int id;
    /// <summary>
    /// Degrees about z, applied with Quaternion.Euler(Vector3.forward * rotAngle).
    /// </summary>
    public int rotAngle;
    /// <summary>
    /// False makes the receiver flip the card once after creating it.
    /// </summary>
    public bool state;
    public string owner;
}
