/*
 * Turns network events into table and hand changes for a device that joined as a client, and turns
 * local actions into requests. Awake keeps one instance, and only when a connection exists and
 * this device is not the server. Start records the local player and registers ClientResponse.
 * Incoming messages go into messageStream, and one MessageRecieved coroutine at a time drains
 * them, one packet per frame. Each packet is dispatched by its code. Outgoing methods build a
 * Packet with code Request, serialise it with JsonUtility and send it, so the server's reply
 * packets drive the visible result.
 */
using OfflineNetwork;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Client : NetworkManager
{
    /// <summary>
    /// Copied in Start from the connected server id in the OfflineNetwork user details.
    /// </summary>
    string serverId;

    /// <summary>
    /// Runs after Awake, so only on the instance that survived it; builds the local player's id,
    /// name and card id list from the user details and CardsManager.
    /// </summary>
    void Start()
    {
        decks = new List<NetworkDeck>();

        myData = new PlayerData
        {
            playerID = OfflineNetwork.NetworkManager.userDetails.id,
            playerName = OfflineNetwork.NetworkManager.userDetails.name,
            cards = CardsManager.Instance.GetCardsIdList()
        };

        serverId = OfflineNetwork.NetworkManager.userDetails.connectedServerId;

        // Earlier callbacks are dropped before this one is added, so a handler left over from a
        // previous scene does not also receive these events.
        OfflineNetwork.NetworkManager.DeregisterCallbacks();
        OfflineNetwork.NetworkManager.RegisterClientCallback(ClientResponse);

        
    }

    /// <summary>
    /// Destroys only this component, not its GameObject. It does so when there is no connection or
    /// this device hosts, so a client never runs beside the server role. The first qualifying
    /// instance also switches the game out of offline mode; any later one removes itself.
    /// </summary>
    private void Awake()
    {
        if (OfflineNetwork.NetworkManager.current == null || OfflineNetwork.NetworkManager.isServer)
        {
            Destroy(this);
            return;
        }

        if (Instance == null)
        {
            Offline = false;
            Instance = this;
            return;
        }

        Destroy(this);
    }

    /// <summary>
    /// Only response and message are read here. A received message is always queued first, then
    /// drained through MessageRecieved.
    /// </summary>
    public void ClientResponse(ClientResponse response, int responseCode, string id, string name, string message, string userMap)
    {
        if(response == OfflineNetwork.ClientResponse.messageReceived)
        {
            messageStream.Enqueue(message);

            // readingMessage stays true while a drain is looping, so a message that arrives
            // mid-drain only waits in the queue. Example: three messages in one frame start one
            // coroutine, which applies them on three successive frames.
            if (!readingMessage)
            {
                var msg = messageStream.Dequeue();
                StartCoroutine(MessageRecieved(msg));
            }
        }

        // Stops every coroutine on this component, including a running drain. On the next frame it
        // passes null to UpdateUsersUI.
        if(response == OfflineNetwork.ClientResponse.serverDisconnected)
        {
            StopAllCoroutines();
            StartCoroutine(UpdateUi());
            GameLog.Add("Server Disconnected!");
        }

    }

    IEnumerator UpdateUi()
    {
        yield return null;
        UpdateUsersUI(null);
    }

    /// <summary>
    /// Each pass waits one frame, parses the current string into a Packet and applies it, then
    /// takes the next queued string or clears readingMessage and ends. Exceptions thrown while
    /// applying a packet are logged, and the loop carries on with the next message.
    /// </summary>
    IEnumerator MessageRecieved(string message)
    {
        var strObj = message;
        // Set before the first yield, so ClientResponse calls made in the same frame see a drain
        // already running and only enqueue.
        readingMessage = true;
        while (readingMessage)
        {
            yield return null;
            Packet serverObj = JsonUtility.FromJson<Packet>(strObj);
            Debug.Log("Response: " + serverObj.code + "queue:" + messageStream.Count);
            try
            {
                // Packets with code Request are skipped; only server results change local state.
                if (serverObj.code != NetworkCode.Request)
                {

                    // A direct pass: only the addressed player takes the deck, and the other
                    // clients change nothing for it.
                    if ((serverObj.code == NetworkCode.CardPassed && serverObj.recieverId == myData.playerID))
                    {
                        RecieveDeck(serverObj.sharedDeck);
                       
                    }


                    else
                    if ((serverObj.code == NetworkCode.SendingUserList))
                    {
                        // Full table sync: every shared deck is placed, and the flip notification
                        // setting is taken from the packet.
                        foreach(SharedDeck pack in serverObj.AllDecks)
                        {
                            PlaceDeckOnTable(pack);
                        }

                        flipAlert = serverObj.flipNotification;
                    }


                    else
                    if (serverObj.code == NetworkCode.Flipkard)
                    {
                        FlipCard(serverObj.card.id, serverObj.card.state);
                        // Clearing the list keeps the user-list refresh below from running for
                        // flip packets.
                        serverObj.usersConnected = null;
                    }


                    else
                    if (serverObj.code == NetworkCode.DeckUpdated)
                    {
                        PlaceDeckOnTable(serverObj.sharedDeck);
                    }


                    else
                    if (serverObj.code == NetworkCode.DeckTaken)
                    {
                        // Every client removes the deck by its index. Only the player named as
                        // sender, the one who asked for it, also receives it and places it.
                        RemoveSet(serverObj.sharedDeck.index);
                        if (serverObj.senderId == myData.playerID)
                        {
                            RecieveAndPlaceDeck(serverObj.sharedDeck);
                            
                        }
                    }

                    else
                    if (serverObj.code == NetworkCode.CardTaken)
                    {
                        RemoveCard(serverObj.card.id);
                        if (serverObj.senderId == myData.playerID)
                        {
                            // The taken card travels in card, not in the deck, so it is appended
                            // to sharedDeck before the requester receives it.
                            serverObj.sharedDeck.pack.Add(new SharedCard { id = serverObj.card.id, state = serverObj.card.state });
                            RecieveAndPlaceDeck(serverObj.sharedDeck);
                            

                        }
                    }


                    else
                    if (serverObj.code == NetworkCode.DeckHanded)
                    {
                        // Like DeckTaken, but the receiver gets the deck rather than the sender,
                        // through RecieveDeck.
                        RemoveSet(serverObj.sharedDeck.index);
                        if (serverObj.recieverId == myData.playerID)
                        {
                            RecieveDeck(serverObj.sharedDeck);
                        }
                    }

                    

                    else
                    if (serverObj.code == NetworkCode.CardHanded)
                    {
                        RemoveCard(serverObj.card.id);
                        if (serverObj.recieverId == myData.playerID)
                        {
                            serverObj.sharedDeck.pack.Add(new SharedCard { id = serverObj.card.id, state = serverObj.card.state });
                            RecieveDeck(serverObj.sharedDeck);
                        }
                    }
                    // Outside the else-if chain: a Log packet, or any packet with a non-empty log,
                    // is also written to the game log.
                    if(serverObj.code == NetworkCode.Log || (serverObj.log!=null && serverObj.log != ""))
                    {
                        GameLog.Add(serverObj.log);
                    }
                    // Also outside the chain: a non-empty user list refreshes the UI and rebuilds
                    // usersData from scratch, keyed by player id and holding only id and name.
                    if (serverObj.usersConnected != null && serverObj.usersConnected.Count > 0)
                    {
                        UpdateUsersUI(serverObj.usersConnected);
                        usersData.Clear();
                        foreach (PlayerSyncData player in serverObj.usersConnected)
                        {
                            usersData.Add(player.id, new PlayerData
                            {
                                playerID = player.id,
                                playerName = player.name
                            });
                        }
                    }

                }
            }
            catch (System.Exception e)
            {
                Debug.Log(e);
            }

            if (messageStream.Count > 0)
            {
                strObj = messageStream.Dequeue();
            }
            else
            {
                readingMessage = false;
            }
        }
    }

    /// <summary>
    /// Each card is stamped with this player's name as owner. The packet is addressed through
    /// recieverId, which receivers compare with their own id. The deck is removed locally at once,
    /// without waiting for a reply.
    /// </summary>
    public override void SendDeck(Deck deck, string toUser)
    {
        SharedDeck pack = new SharedDeck();

        foreach (Card card in deck.deck)
        {
            SharedCard cardData = new SharedCard
            {
                id = card.cardId,
                state = card.hidden,
                owner = myData.playerName,
            };

            pack.pack.Add(cardData);
        }

        var strObj = JsonUtility.ToJson(new Packet { code = NetworkCode.CardPassed, sharedDeck = pack, senderId = myData.playerID, recieverId =toUser});

        OfflineNetwork.NetworkManager.SendToAllClients(strObj);
        CardsManager.Instance.RemoveSet(deck);
    }

    //card Request pickup
    public override void RequestPickUpCard(int cardId, bool state, Vector3 position, string client = null)
    {
        // The drop position travels in sharedDeck.pos. When client is given, it replaces this
        // player's id as sender, so the CardTaken reply hands the card to that id instead.
        Packet requestPacket = new Packet
        {
            code = NetworkCode.Request,
            request = ClientRequest.PickCard,
            card = new SharedCard { id = cardId, state = state },
            sharedDeck = new SharedDeck { pos = position },
            senderId = myData.playerID
        };
        if (client != null)
        {
            requestPacket.senderId =client;
        }

        var strObj = JsonUtility.ToJson(requestPacket);
        OfflineNetwork.NetworkManager.SendToAllClients(strObj);
    }

    /// <summary>
    /// Same as the card pickup, with the deck's id carried in sharedDeck.index.
    /// </summary>
    public override void RequestPickUpDeck(int deckId,Vector3 position, string client = null)
    {
        Packet requestPacket = new Packet
        {
            code = NetworkCode.Request,
            request = ClientRequest.PickDeck,
            sharedDeck = new SharedDeck{index = deckId, pos = position},
            senderId = myData.playerID
        };
        if (client != null)
        {
            requestPacket.senderId = client;
        }
        var strObj = JsonUtility.ToJson(requestPacket);
        OfflineNetwork.NetworkManager.SendToAllClients(strObj);
    }

    /// <summary>
    /// client becomes recieverId; the server's CardHanded reply lets only that receiver take the
    /// card.
    /// </summary>
    public override void RequestPassCard(int cardId, bool state, string client = null,string sender = null)
    {
        var strObj = JsonUtility.ToJson(new Packet
        {
            code = NetworkCode.Request,
            request = ClientRequest.HandCard,
            card = new SharedCard { id = cardId, state = state },
            recieverId = client,
            senderId = myData.playerID
        });

        OfflineNetwork.NetworkManager.SendToAllClients(strObj);
    }

    public override void RequestPassDeck(int deckId, string client = null, string sender = null)
    {
        var strObj = JsonUtility.ToJson(new Packet
        {
            code = NetworkCode.Request,
            request = ClientRequest.HandDeck,
            sharedDeck = new SharedDeck { index = deckId },
            recieverId = client,
            senderId = myData.playerID
        });


        OfflineNetwork.NetworkManager.SendToAllClients(strObj);
    }

    /// <summary>
    /// Sends a one-card AddDeck request. The z rotation is kept in whole degrees, truncated, so
    /// 37.8 becomes 37. A local card is handed off with GiveAwayCard right away; a card that
    /// already has NetworkCard is left for the server reply.
    /// </summary>
    public override void RequestPlaceCardOnTable(Card card, Vector3 position)
    {
        SharedCard cardData = new SharedCard
        {
            id = card.cardId,
            state = card.hidden,
            owner = myData.playerName,
            rotAngle = (int)card.transform.localRotation.eulerAngles.z
        };

        SharedDeck pack = new SharedDeck { pos = position };

        pack.pack.Add(cardData);

        var strObj = JsonUtility.ToJson(new Packet
        {
            senderId = myData.playerID,
            code = NetworkCode.Request,
            request = ClientRequest.AddDeck,
            sharedDeck = pack
        });


        OfflineNetwork.NetworkManager.SendToAllClients(strObj);

        if (card.GetComponent<NetworkCard>() == null)
        {
            card.GiveAwayCard();
        }
    }

    /// <summary>
    /// Snapshots every card of the networked deck with its deckId and new position. The packet is
    /// only sent when running on Android; on other platforms it is built and dropped.
    /// </summary>
    public override void RequestUpdateDeck(NetworkDeck deck, Vector3 position)
    {
        SharedDeck currentPack = new SharedDeck();

        foreach (Card card in deck.deck)
        {
            SharedCard cardData = new SharedCard
            {
                id = card.cardId,
                owner = card.owner,
                state = card.hidden,
                rotAngle = (int)card.transform.localRotation.eulerAngles.z
            };

            currentPack.pack.Add(cardData);
        }

        currentPack.pos = position;

        currentPack.index = deck.deckId;

        var strObj = JsonUtility.ToJson(new Packet
        {
            code = NetworkCode.Request,
            request = ClientRequest.DeckUpdated,
            sharedDeck = currentPack,
            senderId = myData.playerID
        });

        if (Application.platform == RuntimePlatform.Android)
        {
            OfflineNetwork.NetworkManager.SendToAllClients(strObj);
        }
    }

    /// <summary>
    /// Like RequestUpdateDeck but without an index, because the deck is not yet on the table. It is
    /// always sent, and the local deck is removed at once.
    /// </summary>
    public override void RequestPlaceDeckOnTable(Deck deck, Vector3 position)
    {
        SharedDeck currentPack = new SharedDeck();

        foreach (Card card in deck.deck)
        {
            SharedCard cardData = new SharedCard
            {
                id = card.cardId,
                owner = card.owner,
                state = card.hidden,
                rotAngle = (int)card.transform.localRotation.eulerAngles.z
            };

            currentPack.pack.Add(cardData);
        }

        currentPack.pos = position;

        var strObj = JsonUtility.ToJson(new Packet
        {
            code = NetworkCode.Request,
            request = ClientRequest.AddDeck,
            sharedDeck = currentPack,
            senderId = myData.playerID
        });


        OfflineNetwork.NetworkManager.SendToAllClients(strObj);
        CardsManager.Instance.RemoveSet(deck);
    }
    /// <summary>
    /// Sends one card's new face state; as with deck updates, only on Android.
    /// </summary>
    public override void FlipCardRequest(int cardId, bool newState, string senderId = null)
    {
        SharedCard cardData = new SharedCard { id = cardId, state = newState };

        var strObj = JsonUtility.ToJson(new Packet
        {
            code = NetworkCode.Request,
            request = ClientRequest.FlipCard,
            card = cardData,
            senderId = myData.playerID
        });

        if (Application.platform == RuntimePlatform.Android)
        {
            OfflineNetwork.NetworkManager.SendToAllClients(strObj);
        }
    }

    /// <summary>
    /// Reuses the PickCard request with only an id and no position; it is sent only on Android.
    /// </summary>
    public override void RequestRemoveCard(int cardId)
    {
        SharedCard cardData = new SharedCard();
        cardData.id = cardId;
        var strObj = JsonUtility.ToJson(new Packet
        {
            card = cardData,
            code = NetworkCode.Request,
            request = ClientRequest.PickCard,
            senderId = myData.playerID
        });
        if (Application.platform == RuntimePlatform.Android)
        {
            OfflineNetwork.NetworkManager.SendToAllClients(strObj);
        }
    }

    /// <summary>
    /// Reuses the PickDeck request with only the deck index; it is sent only on Android.
    /// </summary>
    public override void RequestRemoveDeck(int deckIndex)
    {
        SharedDeck pack = new SharedDeck();
        pack.index = deckIndex;
        var strObj = JsonUtility.ToJson(new Packet
        {
            sharedDeck = pack,
            code = NetworkCode.Request,
            request = ClientRequest.PickDeck,
            senderId = myData.playerID
        });
        if (Application.platform == RuntimePlatform.Android)
        {
            OfflineNetwork.NetworkManager.SendToAllClients(strObj);
        }
    }
}
