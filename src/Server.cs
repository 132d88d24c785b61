/*
 * Runs the hosting side of a card table over OfflineNetwork: it takes the NetworkManager.Instance
 * slot, deals the host the created deck, and receives client traffic through ServerResponse.
 * Incoming JSON messages are queued and handled one per frame by MessageRecieved, which routes
 * each Packet to the same request methods the host uses. Each request updates the table decks and
 * the per-player card id lists in usersData, adds a GameLog line, and broadcasts a Packet with the
 * refreshed user list to all clients. SyncPlacedDeck and SyncUsers are the shared broadcast paths,
 * one for placed decks and one for the whole table state.
 */
using System.Collections.Generic;
using UnityEngine;
using System;
using System.Collections;

public class Server : NetworkManager
{
    [SerializeField]
    private bool addDummies;

    private void Awake()
    {
        // The component removes itself unless an OfflineNetwork session exists and this device is
        // not a client, so only the host keeps a Server.
        if(OfflineNetwork.NetworkManager.current==null||OfflineNetwork.NetworkManager.isClient==true)
        {
            Destroy(this);
            return;
        }
        // The first Server becomes the singleton and turns offline mode off; any later one
        // destroys itself.
        if (NetworkManager.Instance == null)
        {
            NetworkManager.Offline = false;
            NetworkManager.Instance = this;
        }
        else
        {
            Destroy(this);
            return;
        }
    }
    private void Start()
    {
        decks = new List<NetworkDeck>();
        NetworkManager.myData = new PlayerData
        {
            playerID = OfflineNetwork.NetworkManager.userDetails.id,
            playerName = OfflineNetwork.NetworkManager.userName
        };

        // The deck is created and its card ids copied into the host's list before the shuffle.
        CardsManager.Instance.CreateDeck();
        NetworkManager.myData.cards = CardsManager.Instance.GetCardsIdList();
        CardsManager.Instance.ShuffleDecks();
        // The host is stored under its own id; later lookups by myData.playerID depend on this
        // entry.
        usersData.Add(NetworkManager.myData.playerID, NetworkManager.myData);
        // Adds two fixed placeholder players and broadcasts the list right away.
        if (addDummies)
        {
            usersData.Add("random", new PlayerData
            {
                playerID = "random",
                playerName = "random1",
            }
            );
            usersData.Add("ram", new PlayerData
            {
                playerID = "ram",
                playerName = "raasasdm1",
            }
            );
            SyncUsers("adding dummies");
        }
        NetworkManager.flipAlert = OfflineNetwork.NetworkManager.current.flipAlert;
        // Old callbacks are cleared before ServerResponse is registered, so incoming events reach
        // this handler.
        OfflineNetwork.NetworkManager.DeregisterCallbacks();
        OfflineNetwork.NetworkManager.RegisterServerCallback(this.ServerResponse);

    }
    public void ServerResponse(OfflineNetwork.ServerResponse response, int responseCode, string id, string name, string message)
    {
        // Joins are taken only while usersData has fewer than 4 entries, host and placeholders
        // included; at 4 a join is ignored with no broadcast. A known id keeps its card list, and
        // the join broadcast waits 2.5 seconds.
        if (response == OfflineNetwork.ServerResponse.userConnected && usersData.Count<4)
        {
            if (!usersData.ContainsKey(id))
            {
                usersData.Add(id, new PlayerData
                {
                    playerID = id,
                    playerName = name,
                }
                );
            }

            StartCoroutine(DelayConnect(name, 2.5f));
        }
        if(response==OfflineNetwork.ServerResponse.userLeft)
        {
            // Passing the id with no delay sends DelayConnect down its leave path.
            StartCoroutine(DelayConnect(name, 0, id));
        }
        if(response==OfflineNetwork.ServerResponse.messageReceived)
        {
            // StartCoroutine runs MessageRecieved up to its first yield, which sets
            // readingMessage, so only one reader runs and later messages just wait in the queue.
            messageStream.Enqueue(message);
            if(readingMessage==false)
                StartCoroutine(MessageRecieved(messageStream.Dequeue()));
        }
    }

    /// <summary>
    /// Drains messageStream one packet per frame until the queue is empty, then clears
    /// readingMessage so ServerResponse can start a new reader.
    /// </summary>
    public IEnumerator MessageRecieved(string message)
    {
        string messageToRead = message;
        readingMessage = true;
        while(readingMessage == true)
        {
            // The yield sits before parsing, so each packet, the first included, is handled on a
            // later frame.
            yield return null;
            Packet packet = JsonUtility.FromJson<Packet>(messageToRead);
            Debug.Log("Response: " + packet.code + "| request: " + packet.request);
            // A client handed cards to someone; when the host is the receiver they are built
            // locally.
            if(packet.code==NetworkCode.CardPassed)
            {
                if (packet.recieverId == NetworkManager.myData.playerID)
                {
                    RecieveDeck(packet.sharedDeck);
                }
                // Each card id moves from the sender's list to the receiver's; the receiver's list
                // is updated only while that id is still in usersData.
                foreach (var item in packet.sharedDeck.pack)
                {
                    if (usersData.ContainsKey(packet.recieverId))
                        usersData[packet.recieverId].cards.Add(item.id);
                    usersData[packet.senderId].cards.Remove(item.id);
                }
                string log = UserIdToName(packet.senderId) + " passed " + packet.sharedDeck.pack.Count + " cards to " + UserIdToName(packet.recieverId);
                GameLog.Add(log);
                // The log is broadcast again with fresh counts so every client sees the transfer.
                SendLog(log, GetUsersData());
            }
            else if (packet.code == NetworkCode.Log)
            {
                GameLog.Add(packet.log);
            }
            else if (packet.code == NetworkCode.Request)
            {
                // Client requests reuse the host's override methods with senderId as the client,
                // so the requester, not the host, gets ownership.
                if (packet.request == ClientRequest.PickCard)
                {
                    RequestPickUpCard(packet.card.id, packet.card.state, packet.sharedDeck.pos, packet.senderId);
                }
                else if (packet.request == ClientRequest.PickDeck)
                {
                    RequestPickUpDeck(packet.sharedDeck.index, packet.sharedDeck.pos, packet.senderId);
                }
                else if (packet.request == ClientRequest.HandDeck)
                {
                    RequestPassDeck(packet.sharedDeck.index, packet.recieverId, packet.senderId);
                }
                else if (packet.request == ClientRequest.HandCard)
                {
                    RequestPassCard(packet.card.id, packet.card.state, packet.recieverId, packet.senderId);
                }
                else if (packet.request == ClientRequest.DeckUpdated)
                {
                    SyncPlacedDeck(packet.sharedDeck, packet.senderId);
                }
                else if (packet.request == ClientRequest.SpawnMutilplePacket)
                {
                    // Unlike DeckUpdated, which keeps the client's index, a spawned deck gets a
                    // free index picked by the host before syncing.
                    packet.sharedDeck.index = CreateNewDeckIndex();
                    SyncPlacedDeck(packet.sharedDeck, packet.senderId);
                }
                else if(packet.request == ClientRequest.FlipCard)
                {
                    FlipCardRequest(packet.card.id, packet.card.state, packet.senderId);
                }
            }
            // Further queued messages are read in the same loop; the loop ends only when the queue
            // is empty.
            if (messageStream.Count>0)
            {
                messageToRead = messageStream.Dequeue();
            }
            else
            {
                readingMessage = false;
            }
        }
    }
    /// <summary>
    /// With id null this announces a connection; with an id it handles a player leaving.
    /// </summary>
    IEnumerator DelayConnect(string newUserName, float delayTime, string id=null)
    {
        yield return new WaitForSeconds(delayTime);
        string log = (id == null ? "User Connected:" : "User Left:") + newUserName;
        if(id != null)
        {
            if (usersData.ContainsKey(id))
            {
                log = "User Left:" + usersData[id].playerName;

                // The leaving player's cards are spawned as one table deck at the last entry of
                // playerList, or at the origin if the list is empty, before the player is dropped
                // from usersData.
                SpawnNetworkDeckAt(usersData[id].cards, playerList.Count > 0 ? playerList[playerList.Count-1].transform.position : Vector3.zero, usersData[id].playerName);
                usersData.Remove(id);
            }
            // Waits until queued packets are applied before the user list goes out.
            while (readingMessage)
                yield return null;
            
        }
        SyncUsers(log);

    }
    /// <summary>
    /// Broadcasts a full snapshot: user list, flip setting, and every table deck with its id,
    /// position, and each card's id, owner, hidden state and rotation.
    /// </summary>
    public void SyncUsers(string log)
    {

        Packet packet=new Packet
        {
            code = NetworkCode.SendingUserList,
            flipNotification = NetworkManager.flipAlert,
            log = log
        };
        GameLog.Add(log);
        packet.usersConnected = GetUsersData();
        foreach (var item in decks)
        {
            SharedDeck sharedDeck = new SharedDeck();
            foreach (var card in item.deck)
            {
                SharedCard sharedCard=new SharedCard
                {
                    id=card.cardId,
                    owner=card.owner,
                    state=card.hidden,
                    rotAngle=(int)card.transform.localRotation.eulerAngles.z
                };
                sharedDeck.pack.Add(sharedCard);
            }
            sharedDeck.index = item.deckId;
            sharedDeck.pos = item.transform.position;
            packet.AllDecks.Add(sharedDeck);
        }
        OfflineNetwork.NetworkManager.SendToAllClients(JsonUtility.ToJson(packet));
    }

    /// <summary>
    /// A single card placed by the host becomes a one-card deck with a new free index and is synced
    /// as coming from the host.
    /// </summary>
    public override void RequestPlaceCardOnTable(Card card, Vector3 position)
    {
        SharedCard sharedCard = 
            new SharedCard
            {
                id = card.cardId,
                state=card.hidden,
                owner=card.owner,
                rotAngle= (int)card.transform.localRotation.eulerAngles.z
            };
        SharedDeck sharedDeck = new SharedDeck();
        sharedDeck.pos = position;
        sharedDeck.pack.Add(sharedCard);
        sharedDeck.index = CreateNewDeckIndex();
        SyncPlacedDeck(sharedDeck, NetworkManager.myData.playerID);
        // A hand card is given away after syncing; a card already on the table is left to the
        // sync.
        if (card.GetComponent<NetworkCard>()==null)
        {
            card.GiveAwayCard();
        }
    }

    public override void RequestPickUpCard(int cardId, bool state, Vector3 position, string client = null)
    {
        // Ids not found in a table deck are ignored without a broadcast.
        if (!DoesCardExist(cardId))
            return;
        Packet packet=new Packet
        {
            code = NetworkCode.CardTaken,
        };
        packet.card = new SharedCard
        {
            id = cardId,
            state = state
        };
        packet.sharedDeck = new SharedDeck
        {
            pos = position
        };
        packet.senderId = client;
        string message = "Card picked by "+UserIdToName(client);
        // A null client means the host picked the card.
        if (client == null)
        {
            message = "Card picked by " + NetworkManager.myData.playerName;
        }
        GameLog.Add(message);
        packet.log = message;


        // The card leaves the table before it is credited to the picker.
        RemoveCard(cardId);
        // When the host picks, the card is also rebuilt locally at the given position; a client's
        // pick only changes its list.
        if (client==null||client==NetworkManager.myData.playerID)
        {
            usersData[NetworkManager.myData.playerID].cards.Add(cardId);
            SharedDeck sharedDeck = new SharedDeck();
            sharedDeck.pack.Add(new SharedCard { id = cardId, state = state });
            sharedDeck.pos = position;
            RecieveAndPlaceDeck(sharedDeck);
        }
        else
        {
            usersData[client].cards.Add(cardId);
        }
        // Taken after the list change, so the counts include the picked card.
        packet.usersConnected = GetUsersData();


        OfflineNetwork.NetworkManager.SendToAllClients(JsonUtility.ToJson(packet));
    }

    public override void RequestPickUpDeck(int deckId, Vector3 position, string client=null)
    {
        // An unknown deck id still goes to RequestRemoveDeck, and nothing else happens.
        if (!DoesDeckExist(deckId))
        {
            RequestRemoveDeck(deckId);
            return;
        }
        Packet packet=new Packet
        {
            code = NetworkCode.DeckTaken,
            sharedDeck = new SharedDeck
            {
                index=deckId,
                pos=position
            },
            senderId=client
            
        };
        // The card ids and hidden states are copied from the matching deck before
        // RemoveSet(deckId) runs.
        foreach (var item in decks)
        {
            if (item.deckId == deckId)
            {
                foreach (var card in item.deck)
                {
                    packet.sharedDeck.pack.Add(new SharedCard { id = card.cardId, state = card.hidden });
                }
                break;
            }
        }

        string message = "Deck picked by "+UserIdToName(client);
        if(client==null)
        {
            message = "Deck picked by " + NetworkManager.myData.playerName;
        }
        GameLog.Add(message);
        packet.log = message;




        RemoveSet(deckId);
        // As with a single card, the host rebuilds the deck locally, while a client only gets the
        // ids added to its list.
        if (client == null || client == NetworkManager.myData.playerID)
        {
            foreach (var item in packet.sharedDeck.pack)
            {
                usersData[NetworkManager.myData.playerID].cards.Add(item.id);
            }
            RecieveAndPlaceDeck(packet.sharedDeck);
        }
        else
        {
            foreach (var item in packet.sharedDeck.pack)
            {
                usersData[client].cards.Add(item.id);
            }
        }
        packet.usersConnected = GetUsersData();



        OfflineNetwork.NetworkManager.SendToAllClients(JsonUtility.ToJson(packet));

    }

    public override void RequestPassCard(int cardId, bool state, string client=null, string sender = null)
    {
        // Returns with nothing sent if the card is not on the table or the receiver is unknown.
        if (!DoesCardExist(cardId) || !usersData.ContainsKey(client))
            return; 
        Packet packet=new Packet
        {
            code = NetworkCode.CardHanded,
            card = new SharedCard
            {
                id = cardId,
                state=state
            },
            sharedDeck=new SharedDeck(),
            recieverId = client
        };
        // A null sender means the host handed the card.
        if (sender == null)
        {
            sender = NetworkManager.myData.playerID;
        }
        string message = "1 Card handed to " + UserIdToName(client) + " by " + UserIdToName(sender);
        GameLog.Add(message);
        packet.log = message;


        packet.senderId = sender;
        RemoveCard(cardId);
        // Only when the host receives is the card put into sharedDeck.pack for RecieveDeck to
        // build; other receivers get it through packet.card.
        if (client == NetworkManager.myData.playerID)
        {
            usersData[NetworkManager.myData.playerID].cards.Add(cardId);
            packet.sharedDeck.pack.Add(new SharedCard { id = cardId, state = state });
            RecieveDeck(packet.sharedDeck);
        }
        else
        {
            usersData[client].cards.Add(cardId);
        }
        packet.usersConnected = GetUsersData();


        OfflineNetwork.NetworkManager.SendToAllClients(JsonUtility.ToJson(packet));
    }

    public override void RequestPassDeck(int deckId, string client = null, string sender = null)
    {
        // A missing deck is removed through RequestRemoveDeck before the receiver is checked.
        if (!DoesDeckExist(deckId))
        {
            RequestRemoveDeck(deckId);
            return;
        }
        if (!usersData.ContainsKey(client))
            return;
        
        Packet packet=new Packet
        {
            code = NetworkCode.DeckHanded,
            sharedDeck=new SharedDeck
            {
                index=deckId,
            },
            recieverId=client
        };
        foreach (var item in decks)
        {
            if(item.deckId==deckId)
            {
                foreach (var card in item.deck)
                {
                    packet.sharedDeck.pack.Add(new SharedCard
                    {
                        id=card.cardId,
                        state=card.hidden
                    });
                }
                break;
            }
        }
        if (sender == null)
        {
            sender = NetworkManager.myData.playerID;
        }
        // Count comes from the copied pack, e.g. 3 cards gives "3 Cards handed to …".
        string message = (packet.sharedDeck.pack.Count+ " Cards" + " handed to " + UserIdToName(client) + " by " + UserIdToName(sender));
        GameLog.Add(message);
        packet.log = message;

        packet.senderId = sender;
        RemoveSet(deckId);

        if (client==NetworkManager.myData.playerID)
        {
            foreach (var item in packet.sharedDeck.pack)
            {
                usersData[NetworkManager.myData.playerID].cards.Add(item.id);
            }
            RecieveDeck(packet.sharedDeck);
        }
        else
        {
            foreach (var item in packet.sharedDeck.pack)
            {
                usersData[client].cards.Add(item.id);
            }
        }
        packet.usersConnected = GetUsersData();


        OfflineNetwork.NetworkManager.SendToAllClients(JsonUtility.ToJson(packet));
    }

    /// <summary>
    /// The host drops one of its own decks: each card is copied with owner and rotation, and the
    /// copy gets a new free index.
    /// </summary>
    public override void RequestPlaceDeckOnTable(Deck deck, Vector3 position)
    {
        SharedDeck sharedDeck = new SharedDeck();
        foreach (var item in deck.deck)
        {
            SharedCard sharedCard =
            new SharedCard
            {
                id = item.cardId,
                state = item.hidden,
                owner = item.owner,
                rotAngle = (int)item.transform.localRotation.eulerAngles.z
            };
            sharedDeck.pack.Add(sharedCard);
            // The position is set inside the loop, so an empty deck keeps the default pos.
            sharedDeck.pos = position;
        }
        sharedDeck.index= CreateNewDeckIndex();
        SyncPlacedDeck(sharedDeck, NetworkManager.myData.playerID);

        // A local hand deck is removed from CardsManager; a table deck is left to the sync.
        if (deck.GetComponent<NetworkDeck>() == null)
        {
            CardsManager.Instance.RemoveSet(deck);
        }
    }

    /// <summary>
    /// Re-syncs an existing table deck under its own deckId, not a new index, with its new
    /// position.
    /// </summary>
    public override void RequestUpdateDeck(NetworkDeck deck, Vector3 position)
    {


        SharedDeck sharedDeck = new SharedDeck();
        foreach (var item in deck.deck)
        {
            SharedCard sharedCard =
            new SharedCard
            {
                id = item.cardId,
                state = item.hidden,
                owner = item.owner,
                rotAngle = (int)item.transform.localRotation.eulerAngles.z
            };
            sharedDeck.pack.Add(sharedCard);

        }
        sharedDeck.index = deck.deckId;
        sharedDeck.pos = position;
        SyncPlacedDeck(sharedDeck, NetworkManager.myData.playerID);

    }



    /// <summary>
    /// Sends a local deck to one player with the host's name as each card's owner, then removes the
    /// set from the host's hand.
    /// </summary>
    public override void SendDeck(Deck deck, string toUser)
    {

        SharedDeck sharedDeck = new SharedDeck();
        foreach (var item in deck.deck)
        {
            SharedCard card = new SharedCard
            {
                id = item.cardId,
                state = item.hidden,
                owner = NetworkManager.myData.playerName
            };
            sharedDeck.pack.Add(card);
        }

        SendSharedDeck(sharedDeck, toUser);
        CardsManager.Instance.RemoveSet(deck);
    }


    /// <summary>
    /// Moves the card ids from the host's list to toUser's list, which must exist in usersData, and
    /// broadcasts as CardPassed.
    /// </summary>
    void SendSharedDeck(SharedDeck sharedDeck, string toUser)
    {
        
        Packet packet=new Packet
        {
            code = NetworkCode.CardPassed,
            sharedDeck=sharedDeck,
            senderId=NetworkManager.myData.playerID,
            recieverId=toUser
        };
        string message = NetworkManager.myData.playerName + " passed " + sharedDeck.pack.Count + " cards to " + UserIdToName(toUser);
        GameLog.Add(message);
        packet.log = message;
        foreach (var item in sharedDeck.pack)
        {
            usersData[toUser].cards.Add(item.id);
            usersData[NetworkManager.myData.playerID].cards.Remove(item.id);
        }
        packet.usersConnected = GetUsersData();


        OfflineNetwork.NetworkManager.SendToAllClients(JsonUtility.ToJson(packet));
    }

   
    /// <summary>
    /// Only ids found in the sender's list are removed, since cards already on the table are not in
    /// any list. The packet is broadcast before the deck is placed locally.
    /// </summary>
    public void SyncPlacedDeck(SharedDeck deck, string senderId)
    {
        Packet packet=new Packet
        {
            code = NetworkCode.DeckUpdated,
            sharedDeck=deck,
            
        };
        string message = "Deck update/added: " + deck.pack.Count + " by " + UserIdToName(senderId);
        GameLog.Add(message);
        packet.log = message;


        foreach (var item in deck.pack)
        {
            if (usersData[senderId].cards.Contains(item.id))
                usersData[senderId].cards.Remove(item.id);
        }
        packet.usersConnected = GetUsersData();

        OfflineNetwork.NetworkManager.SendToAllClients(JsonUtility.ToJson(packet));
        PlaceDeckOnTable(deck);
    }

    /// <summary>
    /// Returns the smallest unused non-negative deck id: with ids {0,1,3} the loop stops at 2; with
    /// {0,1,2} it checks up to 3 and returns 3.
    /// </summary>
    int CreateNewDeckIndex()
    {
        for (int i = 0; i <= decks.Count; i++)
        {
            bool found = false;
            foreach (var item in decks)
            {
                if (item.deckId == i)
                {
                    found = true;
                    break;
                }
            }
            if (!found)
            {
                return i;
            }
        }
        return decks.Count;
    }
    bool DoesDeckExist(int id)
    {
        foreach (var item in decks)
        {
            if (item.deckId == id)
            {
                return true;
            }
        }
        return false;
    }
    /// <summary>
    /// Searches only table decks, not players' hands.
    /// </summary>
    bool DoesCardExist(int id)
    {
        foreach (NetworkDeck item in decks)
        {
            foreach (NetworkCard card in item.deck)
            {
                if (id == card.cardId)
                {
                    return true;
                }
            }
        }
        return false;
    }
    /// <summary>
    /// An empty list spawns nothing; otherwise z is set to 0 and each id is recreated as a network
    /// card with the given owner.
    /// </summary>
    void SpawnNetworkDeckAt(List<int> cardsIdList, Vector3 position, string owner)
    {
        if (cardsIdList.Count > 0)
        {
            NetworkDeck newDeck = CardsManager.Instance.CreateNewNetworkSet(CreateNewDeckIndex());
            position.z = 0;
            foreach (int card in cardsIdList)
            {
                newDeck.AddCard(CardsManager.Instance.CreateNetCardWithId(card, owner));
            }
            newDeck.transform.localPosition = position;
        }
    }
    /// <summary>
    /// A null or unknown id gives the placeholder name, so logs never fail on a missing player.
    /// </summary>
    string UserIdToName(string id)
    {
        if (id != null&&usersData.ContainsKey(id))
        {
            return usersData[id].playerName;
        }
        return "{Anonymous user}";
    }

    /// <summary>
    /// The turn is logged only in the host's own GameLog; nothing is broadcast here.
    /// </summary>
    public override void SeenCard()
    {
        base.SeenCard();
        GameLog.Add(NetworkManager.myData.playerName + " has turned a card");
    }
    /// <summary>
    /// Also refreshes the local player UI on every call; the order follows usersData's enumeration.
    /// </summary>
    public List<PlayerSyncData> GetUsersData()
    {
        List<PlayerSyncData> usersConnected = new List<PlayerSyncData>();
        foreach (var item in usersData)
        {
            PlayerSyncData playerSyncData = new PlayerSyncData
            {
                id = item.Value.playerID,
                name = item.Value.playerName,
                cardCount = item.Value.cards.Count
            };
            usersConnected.Add(playerSyncData);
        }
        UpdateUsersUI(usersConnected);
        return usersConnected;
    }
    public override void FlipCardRequest(int cardId, bool newState, string senderId = null)
    {
        SharedCard sharedCard = new SharedCard
        {
            id = cardId,
            state = newState,
        };
        Packet packet = new Packet();
        packet.code = NetworkCode.Flipkard;
        packet.card = sharedCard;
        // Counts do not change on a flip, so no user list is sent.
        packet.usersConnected = null;
        string message = "Card flipped by " + UserIdToName(senderId);
        if(senderId==null)
        {
            message = "Card flipped by " + NetworkManager.myData.playerName;
        }
        GameLog.Add(message);
        packet.log = message;
        OfflineNetwork.NetworkManager.SendToAllClients(JsonUtility.ToJson(packet));

        // Clients are told first, then the card flips locally.
        FlipCard(cardId, newState);
    }

    /// <summary>
    /// The removal is broadcast only on Android, but the card is always removed locally; the sender
    /// id comes from OfflineNetwork's user details.
    /// </summary>
    public override void RequestRemoveCard(int cardId)
    {
        SharedCard sharedCard = new SharedCard();
        sharedCard.id = cardId;
        Packet packet = new Packet();
        packet.card = sharedCard;
        packet.code = NetworkCode.CardTaken;
        packet.senderId = OfflineNetwork.NetworkManager.userDetails.id;
        string sendData = JsonUtility.ToJson(packet);
        if (Application.platform == RuntimePlatform.Android)
        {
            OfflineNetwork.NetworkManager.SendToAllClients(sendData);
        }
        RemoveCard(cardId);
    }

    /// <summary>
    /// Same as RequestRemoveCard for a deck, with the host's myData id as sender.
    /// </summary>
    public override void RequestRemoveDeck(int deckIndex)
    {
        SharedDeck sharedDeck = new SharedDeck();
        sharedDeck.index = deckIndex;
        Packet packet = new Packet();
        packet.sharedDeck = sharedDeck;
        packet.code = NetworkCode.DeckTaken;
        packet.senderId = NetworkManager.myData.playerID;
        string sendData = JsonUtility.ToJson(packet);
        if (Application.platform == RuntimePlatform.Android)
        {
            OfflineNetwork.NetworkManager.SendToAllClients(sendData);
        }
        RemoveSet(deckIndex);
    }
}
