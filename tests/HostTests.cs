/*
 * Runs a host table in this process with no second player process. Each test builds a fresh Table,
 * which resets the statics and starts a host session on a free port, then drives it with typed
 * lines through Table.Play. It then reads the decks, the log lines under Content and
 * Table.Server.usersData. Other players are simulated either by adding entries to usersData
 * directly or by calling Server.ServerResponse with connect, leave and message events.
 */
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

// The jobs of a host's table that need no other player, and the rules the network jobs rest on.
public class HostTests
{
    [Fact]
    public void TableHandleMovesTheLineWithinZeroAndThree()
    {
        using Table table = new Table(host: "Ann", port: Table.FreePort());
        // Each drag starts at the line's current height (1, then 2.5, then 3), so the press lands
        // on the handle. Dragging up to 6 is expected to stop at 3, and dragging down to -2 is
        // expected to stop at 0.
        Transform line = NetworkManager.Instance.tableHeight;
        table.Play("drag 8 1 8 2.5", "wait 0.5");
        Assert.Equal(2.5f, line.position.y, 3);
        table.Play("drag 8 2.5 8 6", "wait 0.5");
        Assert.Equal(3f, line.position.y, 3);
        table.Play("drag 8 3 8 -2");
        Assert.Equal(0f, line.position.y, 3);
    }

    [Fact]
    public void GameLogKeepsTheNewestLinesAndScrollsToThem()
    {
        using Table table = new Table(host: "Ann", port: Table.FreePort());
        // The first drop, at (-7.5, 2.5), makes one new pile and must add exactly one log line.
        ScrollRectAtBottomAfter(table, "drag " + Table.At(Table.Top(Table.Decks[0])) + " -7.5 2.5");
        for (int i = 1; i < 11; i++)
        {
            // Each pass drops the top card of the one non-network deck at a new spot. x is -7.5 +
            // 3·(i % 6), so i = 1..5 gives -4.5, -1.5, 1.5, 4.5 and 7.5, and i = 6 wraps back to
            // -7.5. y rises to 4.2 from i = 6, so no drop repeats an earlier spot.
            table.Play("drag " + Table.At(Table.Top(Table.Decks.Single(d => !(d is NetworkDeck)))) + " " + (-7.5f + 3 * (i % 6)) + " " + (i < 6 ? 2.5f : 4.2f), "wait 0.1");
        }
        // Eleven drops are expected to leave only ten identical lines, so the log view must hold
        // just its newest ten; the eleven piles are counted on the next line.
        Assert.Equal(Enumerable.Repeat("Deck update/added: 1 by Ann", 10), Table.Log);
        Assert.Equal(11, Table.Decks.Count(d => d is NetworkDeck));
        Assert.Equal("Deck update/added: 1 by Ann", table.scene.logContent.parent.parent.GetComponentInChildren<TMPro.TMP_Text>().text);
    }

    /// <summary>
    /// Plays one line, requires exactly one log entry from it, then waits 0.05 s before checking
    /// that verticalNormalizedPosition is 0, the bottom of the ScrollRect.
    /// </summary>
    static void ScrollRectAtBottomAfter(Table table, string line)
    {
        table.Play(line);
        Assert.Single(Table.Log);
        table.Play("wait 0.05");
        Assert.Equal(0f, table.scene.logView.verticalNormalizedPosition);
    }

    [Fact]
    public void GameLogOffSendsLinesToTheConsoleOnly()
    {
        // Console.Error is swapped for a StringWriter so console output can be read back. The
        // finally block restores the old writer even when an assertion throws, so later tests keep
        // a working error stream.
        TextWriter console = Console.Error;
        StringWriter seen = new StringWriter();
        Console.SetError(seen);
        try
        {
            using Table table = new Table(logsOn: false, host: "Ann", port: Table.FreePort());
            table.Play("drag " + Table.At(Table.Top(Table.Decks[0])) + " -4 3", "wait 0.1");
            // With logsOn false no lines appear under Content, yet the same message must still
            // reach the console.
            Assert.Empty(Table.Log);
            Assert.Contains("Deck update/added: 1 by Ann", seen.ToString());
        }
        finally
        {
            Console.SetError(console);
        }
    }

    [Fact]
    public void DistributeDealsEvenSharesToTheOtherPlayers()
    {
        using Table table = new Table(host: "Ann", port: Table.FreePort());
        // Two players are written straight into the server's user table without connecting, so
        // distribute sees three players, the host included.
        Table.Server.usersData.Add("b", new PlayerData { playerID = "b", playerName = "Bea" });
        Table.Server.usersData.Add("c", new PlayerData { playerID = "c", playerName = "Cy" });
        table.Play("deck 1 toggle", "deck 1 distribute", "wait 0.1");
        // 52 = 17 + 17 + 18: each other player gets 17, and 18 are expected both in the one
        // remaining deck and in the host's myData.cards.
        Assert.Equal(17, Table.Server.usersData["b"].cards.Count);
        Assert.Equal(17, Table.Server.usersData["c"].cards.Count);
        Assert.Equal(18, Assert.Single(Table.Decks).deck.Count);
        Assert.Equal(18, NetworkManager.myData.cards.Count);
    }

    [Fact]
    public void HostGoesOnWhenAPlayerLeavesBeforeTakingASeat()
    {
        using Table table = new Table(host: "Ann", port: Table.FreePort());
        // A connect and a leave for the same id arrive back to back. After three seconds of
        // frames, both log lines must be present and usersData must hold only the host.
        Table.Server.ServerResponse(OfflineNetwork.ServerResponse.userConnected, 0, "b", "Bea", null);
        Table.Server.ServerResponse(OfflineNetwork.ServerResponse.userLeft, 0, "b", "Bea", null);
        table.Play("wait 3");
        Assert.Contains("User Connected:Bea", Table.Log);
        Assert.Contains("User Left:Bea", Table.Log);
        Assert.Single(Table.Server.usersData);
    }

    [Fact]
    public void ServerRefusesAFifthPlayerAndWhatIsNoLongerOnTheTable()
    {
        using Table table = new Table(host: "Ann", port: Table.FreePort());
        Server server = Table.Server;
        // With the host, b, c and d make four players, so e is the fifth and must get neither a
        // seat in usersData nor a connect line.
        foreach (string id in new[] { "b", "c", "d", "e" }) server.ServerResponse(OfflineNetwork.ServerResponse.userConnected, 0, id, "P" + id, null);
        table.Play("wait 3");
        Assert.Equal(4, server.usersData.Count);
        Assert.DoesNotContain("User Connected:Pe", Table.Log);

        // The log size is kept so the four requests below can be shown to add no lines.
        int logged = Table.Log.Count;
        // Each request names a card that sits in the table deck or a deck id that is not on the
        // table, with b as sender. None may change a hand or log anything.
        int inHand = Table.Decks[0].deck[0].cardId;
        server.RequestPickUpCard(inHand, true, Vector3.zero, "b");
        server.RequestPassCard(inHand, true, "c", "b");
        server.RequestPassDeck(7, "c", "b");
        server.RequestPickUpDeck(7, Vector3.zero, "b");
        table.Play("wait 0.1");
        Assert.Equal(logged, Table.Log.Count);
        Assert.Empty(server.usersData["b"].cards);
        Assert.Empty(server.usersData["c"].cards);

        // Cards passed to a player who has just left stay where they are, and later messages are read.
        server.ServerResponse(OfflineNetwork.ServerResponse.userLeft, 0, "d", "Pd", null);
        // Moving the deck by its edge to (0.8, 3) leaves one deck on the table, which the packets
        // below refer to.
        table.Play("drag " + Table.Edge(Table.Decks[0]) + " 0.8 3", "wait 0.1");
        Deck shared = Table.Decks.Single();
        foreach (Packet packet in new[]
        {
            new Packet { code = NetworkCode.CardPassed, senderId = "b", recieverId = "d", sharedDeck = new SharedDeck { pack = { new SharedCard { id = inHand } } } },
            new Packet { code = NetworkCode.Request, request = ClientRequest.HandCard, senderId = "b", recieverId = "d", card = new SharedCard { id = shared.deck[0].cardId } },
            new Packet { code = NetworkCode.Request, request = ClientRequest.HandDeck, senderId = "b", recieverId = "d", sharedDeck = new SharedDeck { index = shared.deckId } },
            new Packet { code = NetworkCode.Log, log = "next packet" },
        })
        {
            // Each packet is serialized with JsonUtility and delivered as a message from b. The
            // three aimed at the departed d come first, and the final log packet shows that
            // reading went on past them.
            server.ServerResponse(OfflineNetwork.ServerResponse.messageReceived, 0, "b", "Pb", JsonUtility.ToJson(packet));
        }
        table.Play("wait 0.2");
        Assert.Contains("next packet", Table.Log);
        // 52 cards still on the single deck means none of the passes to d took a card off the
        // table.
        Assert.Equal(52, Table.Decks.Single().deck.Count);
    }
}
