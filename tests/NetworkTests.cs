/*
 * Runs one side of a two-player game in this process as a Table and the other side as a Start
 * child process, connected over loopback on a port from Table.FreePort. The in-process side is
 * driven with Play and polled with Until, which keeps stepping frames in real time so network
 * messages are handled. The child is fed lines with Type and inspected through its captured
 * standard output, mostly via Shows. HostWithBob and PassTopCardToBob set up the common two-player
 * state, and SeatText reads the texts on a seat's children.
 */
using System;
using System.Linq;
using UnityEngine;
using Xunit;

// The network jobs, between this process and a start process on this machine, over loopback.
public class NetworkTests
{
    /// <summary>
    /// The host starts first because Bob joins its port; the method waits up to 15 s for Bob's
    /// connect line. The caller owns both results and must dispose them.
    /// </summary>
    static (Table, Start) HostWithBob(bool flipAlert = false)
    {
        int port = Table.FreePort();
        Table table = new Table(host: "Ann", port: port, flipAlert: flipAlert);
        Start bob = new Start("--join", "Bob", "--port", port.ToString());
        Assert.True(table.Until(() => Table.Log.Contains("User Connected:Bob")));
        return (table, bob);
    }

    static void PassTopCardToBob(Table table)
    {
        // The callers treat (-5, 4) as Bob's seat: a card returned by him is expected back at x
        // -5.
        table.Play("drag " + Table.At(Table.Top(Table.Decks[0])) + " -5 4", "wait 0.1");
    }

    [Fact]
    public void HostSharesTheUsersDecksAndASeatWithAJoiningPlayer()
    {
        int port = Table.FreePort();
        using Table table = new Table(host: "Ann", port: port);
        // The deck is made a NetworkDeck before Bob joins, so what is checked is the sharing of an
        // existing deck with a newcomer.
        table.Play("drag " + Table.Edge(Table.Decks[0]) + " 0.8 3", "wait 0.2");
        Assert.IsType<NetworkDeck>(Assert.Single(Table.Decks));
        using Start bob = new Start("--join", "Bob", "--port", port.ToString());
        Assert.True(table.Until(() => Table.Log.Contains("User Connected:Bob")));
        Assert.Equal(new[] { "Ann", "Bob" }, Table.Server.usersData.Values.Select(u => u.playerName).OrderBy(n => n));
        // Exactly one PlayerReciever must exist, the seat for Bob, and its Text must show his
        // name.
        Assert.Equal("Bob", Assert.Single(UnityEngine.Object.FindObjectsOfType<PlayerReciever>()).GetComponentInChildren<UnityEngine.UI.Text>().text);
        Assert.True(bob.Shows(table, "shared deck of 52"), bob.Output);
        // Bob's picture must carry the host's name and the host's log line, both quoted.
        Assert.Contains("\"Ann\"", bob.Output);
        Assert.Contains("\"User Connected:Bob\"", bob.Output);
    }

    [Fact]
    public void ClientRequestsReachTheHostAndComeBackApplied()
    {
        int port = Table.FreePort();
        using Start ann = new Start("--host", "Ann", "--port", port.ToString());
        // Ann hosts in the child and moves her deck to (0.8, 3), which makes it shared.
        ann.Type("wait 0.3");
        ann.Type("drag 0.8 -1.5 0.8 3");
        Table table = null;
        for (int tries = 0; table == null; tries++)
        {
            try
            {
                // Joining is retried every 250 ms while the connection is refused. After 40 caught
                // failures the filter no longer matches, so the 41st SocketException escapes and
                // fails the test.
                table = new Table(join: "Bob", port: port);
            }
            catch (System.Net.Sockets.SocketException) when (tries < 40)
            {
                System.Threading.Thread.Sleep(250);
            }
        }
        using (table)
        {
            Assert.True(table.Until(() => Table.Decks.Any(d => d is NetworkDeck)));
            Deck shared = Table.Decks.Single();
            Card top = shared.deck.Last();
            // The card is still hidden right after the double click and turns up only later, so
            // the flip takes effect when the host's answer comes back, not locally.
            table.Play("double " + Table.At(Table.Top(shared)));
            Assert.True(top.hidden);
            Assert.True(table.Until(() => !top.hidden));
            Assert.True(ann.Shows(table, top.name + " ("), ann.Output);
            // Ann's line for that card must not carry [back], so the host sees it face up too.
            Assert.Contains(ann.Output.Split('\n'), l => l.Contains(top.name + " (") && !l.Contains("[back]"));

            table.Play("wait 0.5", "drag " + Table.At(Table.Top(shared)) + " 0 -3.8");
            // The card dropped at y -3.8, the hand area, must arrive in the hand, and its id is
            // checked below.
            Assert.True(table.Until(() => table.scene.hand.deck.Count == 1));
            Assert.Equal(top.cardId, table.scene.hand.deck[0].cardId);

            // Dropping the shared deck by its edge at (0.8, -1.5) is expected to turn it into a
            // local deck of 51 and to log Bob's pick.
            table.Play("wait 0.5", "drag " + Table.Edge(shared) + " 0.8 -1.5");
            Assert.True(table.Until(() => Table.Decks.Count == 1 && !(Table.Decks[0] is NetworkDeck)));
            Assert.Equal(51, Table.Decks[0].deck.Count);
            Assert.Contains("Deck picked by Bob", Table.Log);

            // Dropping that deck's top card at (4, 3) must create a shared one-card deck and log
            // Bob's addition.
            table.Play("drag " + Table.At(Table.Top(Table.Decks[0])) + " 4 3");
            Assert.True(table.Until(() => Table.Decks.Any(d => d is NetworkDeck && d.deck.Count == 1)));
            Assert.Contains("Deck update/added: 1 by Bob", Table.Log);

            // A packet that fails, here a user list that names one player twice, does not hold up the next.
            Client client = (Client)NetworkManager.Instance;
            PlayerSyncData twice = new PlayerSyncData { id = "x", name = "X" };
            // Both packets go straight into ClientResponse as received messages, and the second is
            // looked for for only 2 s.
            client.ClientResponse(OfflineNetwork.ClientResponse.messageReceived, 0, null, null, JsonUtility.ToJson(new Packet { code = NetworkCode.SendingUserList, usersConnected = { twice, twice } }), null);
            client.ClientResponse(OfflineNetwork.ClientResponse.messageReceived, 0, null, null, JsonUtility.ToJson(new Packet { code = NetworkCode.Log, log = "next packet" }), null);
            Assert.True(table.Until(() => Table.Log.Contains("next packet"), 2));
        }
    }

    [Fact]
    public void TheSharedTableGivesCardsToHandsAndDealsToThePlayers()
    {
        (Table table, Start bob) = HostWithBob();
        using (table)
        using (bob)
        {
            // The deck is shared first; then one card goes to Ann's hand, leaving 51.
            table.Play("drag " + Table.Edge(Table.Decks[0]) + " 0.8 3", "wait 0.5");
            table.Play("drag " + Table.At(Table.Top(Table.Decks[0])) + " 0 -3.8", "wait 0.5");
            Assert.Single(table.scene.hand.deck);

            // With two players, 51 = 25 + 26: Bob's hand gets 25 and 26 stay on the shared deck.
            table.Play("deck 1 toggle", "deck 1 distribute", "wait 0.5");
            Assert.Equal(26, Assert.IsType<NetworkDeck>(Assert.Single(Table.Decks)).deck.Count);
            Assert.True(bob.Shows(table, "hand of 25"), bob.Output);
            Assert.True(bob.Shows(table, "#1 shared deck of 26"), bob.Output);
            // No second deck number may appear in Bob's picture, so distribute left exactly one
            // shared deck.
            Assert.DoesNotContain("#2", bob.Output);

            // Picking up the 26 gives Ann's hand 1 + 26 = 27, and Bob must see that count.
            table.Play("deck 1 toggle", "deck 1 pickup", "wait 0.5");
            Assert.Empty(Table.Decks);
            Assert.Equal(27, table.scene.hand.deck.Count);
            Assert.True(bob.Shows(table, "\"Cards: 27\""), bob.Output);
        }
    }

    [Fact]
    public void CardsAndDecksPassToAPlayersSeat()
    {
        (Table table, Start bob) = HostWithBob();
        using (table)
        using (bob)
        {
            // One card reaches Bob by a drop on his seat; the other 51 follow as a shared deck
            // dropped on the same spot, making 52.
            PassTopCardToBob(table);
            Assert.Contains("Ann passed 1 cards to Bob", Table.Log);
            table.Play("wait 0.5", "drag " + Table.Edge(Table.Decks[0]) + " 0.8 3", "wait 0.5");
            table.Play("drag " + Table.Edge(Table.Decks.Single()) + " -5 4", "wait 0.1");
            Assert.Contains("51 Cards handed to Bob by Ann", Table.Log);
            Assert.Empty(Table.Decks);
            Assert.Equal(52, Table.Server.usersData.Values.Single(u => u.playerName == "Bob").cards.Count);
            Assert.True(table.Until(() => UnityEngine.Object.FindObjectsOfType<PlayerReciever>().Single().GetComponentsText().Contains("Cards: 52")));
            Assert.True(bob.Shows(table, "hand of 52"), bob.Output);
        }
    }

    [Fact]
    public void ALeaversCardsComeBackToTheTable()
    {
        (Table table, Start bob) = HostWithBob();
        using (table)
        using (bob)
        {
            // The top card, the last one in the list, is the card that PassTopCardToBob hands
            // over.
            Card passed = Table.Decks[0].deck.Last();
            int id = passed.cardId;
            PassTopCardToBob(table);
            // Closing Bob's input ends his process, which the host must see as a leave.
            bob.End();
            Assert.True(table.Until(() => Table.Log.Contains("User Left:Bob")));
            table.Play("wait 0.1");
            Assert.Empty(UnityEngine.Object.FindObjectsOfType<PlayerReciever>());
            Deck back = Table.Decks.Single(d => d is NetworkDeck);
            Assert.Equal(id, Assert.Single(back.deck).cardId);
            // The returned card is expected at x -5, the seat's spot.
            Assert.Equal(-5f, back.transform.position.x, 2);
            Assert.Single(Table.Server.usersData);
        }
    }

    [Fact]
    public void TurningUpYourOwnCardIsReportedWithTheFlipAlert()
    {
        (Table table, Start bob) = HostWithBob(flipAlert: true);
        using (table)
        using (bob)
        {
            PassTopCardToBob(table);
            bob.Type("wait 0.5");
            // Bob double-clicks (0, -3.7), his hand area, to turn up the card he holds; on failure
            // the log is joined into the message.
            bob.Type("double 0 -3.7");
            Assert.True(table.Until(() => Table.Log.Contains("Bob has seen a card")), string.Join("|", Table.Log));
        }
    }
}

static class SeatText
{
    /// <summary>
    /// Joins the Text of each direct child of the seat with spaces. Each child needs a Text
    /// component, because GetComponent gives null for a missing one and reading .text from it
    /// throws.
    /// </summary>
    public static string GetComponentsText(this PlayerReciever seat)
    {
        return string.Join(" ", Enumerable.Range(0, seat.transform.childCount).Select(i => seat.transform.GetChild(i).GetComponent<UnityEngine.UI.Text>().text));
    }
}
