/*
 * Plays whole turns of the game and checks the turn flow, the announcer queue, power-ups and
 * power, the AI and square naming. Each test starts a fresh game with Game.Start and a seed. The
 * first letter of the mode string sets side 1 and the second sets side -1, where "A" means AI.
 * Input is driven through Play's hold, release, frames, mouse and click lines, and results are
 * read back from ChessScript, from the pieces and from the names of the clips played. Some tests
 * call ChessScript members directly, such as IHaveDied, playqueue or ActuallyNextTurn, to reach
 * the announcer and power-up logic without playing real moves.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class FlowTests
{
    /// <summary>
    /// Looked up on every use rather than cached, so it reads the object in the scene that the
    /// current test's Game.Start loaded.
    /// </summary>
    static Text Instructions => GameObject.Find("Instructions").GetComponent<Text>();

    /// <summary>
    /// Releases each key and waits a frame before the next one, so a repeated key such as "up",
    /// "up" registers as two separate presses.
    /// </summary>
    static void Type(params string[] keys)
    {
        foreach (string k in keys) Play.Feed("hold " + k, "frames 1", "release " + k, "frames 1");
    }

    /// <summary>
    /// Typing these ten keys gives power to the side on turn, or only to the aimed piece when one
    /// is aimed, as the power tests below show.
    /// </summary>
    static readonly string[] konami = { "up", "up", "down", "down", "left", "right", "left", "right", "b", "a" };

    [Fact]
    public void AfterAMoveTheGameWaitsAndAKeyOrTwoSecondsHandTheTurnOver()
    {
        Game.Start("HH", 1);
        ChessScript cs = Play.Chess;
        Play.Aim<PawnScript>(2, -10);
        // Two frames pass after the release, so from here on the 94 and 10 frame waits count from
        // the end of the move.
        Play.Feed("hold space", "frames 1", "release space", "frames 2");
        Assert.Equal("wait", cs.state);
        Assert.StartsWith("We're just looking", Instructions.text);
        // While the game waits, the red channel of the instructions is 141/255; it is back to 1
        // once the turn has passed (checked further down).
        Assert.Equal(141 / 255f, Instructions.color.r);
        // By frame 96 after the move the turn still belongs to side 1; by frame 106 it has passed
        // to -1, and the state is back to "moving".
        Play.Feed("frames 94");
        Assert.Equal(1, cs.turn);
        Play.Feed("frames 10");
        Assert.Equal(-1, cs.turn);
        Assert.Equal("moving", cs.state);
        Play.Feed("frames 20");

        Play.Aim<PawnScript>(-2, 10);
        // Pressing d during the wait hands the turn over at once, without the two-second delay.
        Play.Feed("hold space", "frames 1", "release space", "frames 1", "hold d", "frames 1", "release d", "frames 1");
        Assert.Equal(1, cs.turn);
        Assert.Equal(1f, Instructions.color.r);

        // Forty forced turn changes with seed 1 are expected to spawn between 5 and 15 power-ups.
        for (int i = 0; i < 40; i++) cs.ActuallyNextTurn();
        Assert.InRange(GameObject.FindObjectsOfType<PowerUpScript>().Length, 5, 15);
    }

    [Fact]
    public void AnnouncerPlaysOneClipAFrameLowestPriorityFirst()
    {
        Game.Start("HH", 1);
        ChessScript cs = Play.Chess;
        Piece knight = Play.Find<PonyScript>(-10, 14);
        // All four announcements are queued in the same frame, yet only one clip plays in the
        // first frame.
        cs.RandomPhrase();
        cs.IHaveDied(knight);
        cs.IHaveStopped(knight);
        cs.PromotionClip(1);
        Play.Feed("frames 1");
        Assert.Single(Play.Clips);
        Play.Feed("frames 20");
        string[] clips = Play.Clips;
        // The knight at (-10, 14) is on b8, so its stop announcement "knight", "b-", "8-" plays
        // first and the promotion clip follows. The death phrase, which names the knight, lies in
        // clips[4..^1], and the filler from RandomPhrase plays last.
        Assert.Matches("^knight. b-. 8-. A_pawn_has_been_promoted_1 ", string.Join(" ", clips));
        Assert.StartsWith("filler", clips[^1]);
        Assert.Contains("knight", string.Join(" ", clips[4..^1]));
    }

    [Fact]
    public void EachCaptureFollowsItsPhrasesOrder()
    {
        // Seed 7 is used so that 30 deaths cover all five phrases counted at the end.
        Game.Start("HH", 7);
        ChessScript cs = Play.Chess;
        Piece pawn = Play.Find<PawnScript>(2, 10);
        System.Collections.Generic.HashSet<string> phrases = new System.Collections.Generic.HashSet<string>();
        for (int i = 0; i < 30; i++)
        {
            int before = Play.Clips.Length;
            cs.IHaveDied(pawn);
            Play.Feed("frames 4");
            string[] c = Play.Clips[before..];
            // Each death yields exactly three clips within four frames: a side, the pawn and one
            // phrase.
            Assert.Equal(3, c.Length);
            // The phrase clip is the one whose name starts or ends with a dash. Where the dashes
            // sit decides the word order expected below.
            string phrase = Array.Find(c, s => s.StartsWith("-") || s.EndsWith("-"));
            phrases.Add(phrase);
            // Dashes on both sides give "white", phrase, pawn. A trailing dash puts the phrase
            // before "black" and pawn, and a leading dash only puts it after them.
            string[] expected = phrase.StartsWith("-") && phrase.EndsWith("-") ? new[] { "white", phrase, "pawn" }
                : phrase.EndsWith("-") ? new[] { phrase, "black", "pawn" } : new[] { "black", "pawn", phrase };
            // Any clip name starting with "pawn" counts as "pawn", so every variant of the pawn
            // clip compares equal.
            Assert.Equal(expected, Array.ConvertAll(c, s => s.StartsWith("pawn") ? "pawn" : s));
        }
        Assert.Equal(5, phrases.Count);
    }

    [Fact]
    public void QueueSortsByPriorityAndACheckmateClipDropsMovesAndCaptures()
    {
        Game.Start("HH", 1);
        ChessScript cs = Play.Chess;
        AudioClip filler = cs.nonsense_clips[0], move = Resources.Load<AudioClip>("Sounds/ruudut/a-1"), capture = Resources.Load<AudioClip>("Sounds/concat/black");
        // playqueue and priorities are parallel lists that are filled in step. A lower number
        // plays first, so priorities 2, 3, 5 give the move, then the capture, then the filler.
        cs.playqueue.AddRange(new[] { filler, capture, move });
        cs.priorities.AddRange(new[] { 5, 3, 2 });
        Play.Feed("frames 3");
        Assert.Equal(new[] { "a-1", "black", filler.name }, Play.Clips);

        // Adding a clip with priority 1 to the same queue makes the move and capture clips drop
        // out. Only that clip and the filler follow the three clips already heard.
        AudioClip mate = Resources.Load<AudioClip>("Sounds/concat/by white");
        cs.playqueue.AddRange(new[] { filler, capture, move, mate });
        cs.priorities.AddRange(new[] { 5, 3, 2, 1 });
        Play.Feed("frames 4");
        Assert.Equal(new[] { "by white", filler.name }, Play.Clips[3..]);
    }

    [Fact]
    public void KnockingOutTheKingIsCheckmate()
    {
        Game.Start("HH", 1);
        ChessScript cs = Play.Chess;
        // Black's king is placed on the square at (-14, -2), diagonally ahead of a white pawn
        // placed at (-10, -6). Aiming that pawn at -45 degrees sends it at the king.
        Play.Find<KingScript>(2, 14).transform.position = new Vector3(-14, 2, -2);
        Play.Find<PawnScript>(-10, -10).transform.position = new Vector3(-10, 2, -6);
        Play.Feed("frames 1");
        Play.Aim<PawnScript>(-10, -6, -45);
        Play.Feed("hold space", "frames 1", "release space", "frames 200");
        Assert.Equal("checkmate", cs.state);
        // On checkmate the board takes the "White" material from Resources.
        Assert.Same(Resources.Load<Material>("White"), GameObject.Find("Board").GetComponent<MeshRenderer>().material);
        Assert.Matches("^A - .* by white B - [^,]*$", string.Join(" ", Play.Clips[^3..]));
        int heard = Play.Clips.Length;

        // After checkmate the test expects a click and a space press to move nothing, keep the
        // state and add no clips.
        PawnScript pawn = Play.Find<PawnScript>(2, -10);
        Play.Click(pawn.transform.position);
        Play.Feed("hold space", "frames 1", "release space", "frames 150");
        Assert.Equal(-10, pawn.transform.position.z);
        Assert.Equal("checkmate", cs.state);
        Assert.Equal(heard, Play.Clips.Length);
    }

    [Fact]
    public void APowerUpGivesPowerAndDancersFollowIt()
    {
        Game.Start("HH", 1);
        ChessScript cs = Play.Chess;
        // Clears the pawn in front of the queen, so her straight path runs over the power-up
        // placed at (-2, -8).
        Play.Remove(-2, -10);
        GameObject powerup = UnityEngine.Object.Instantiate(cs.PowerUp);
        powerup.transform.position = new Vector3(-2, 1.5f, -8);
        QueenScript queen = Play.Aim<QueenScript>(-2, -14);
        Play.Feed("hold space", "frames 50", "release space", "frames 100");
        // A destroyed Unity object compares false, so this asserts that the power-up was taken.
        Assert.False(powerup);
        Assert.Equal(1, queen.power);
        Assert.Single(queen.dancers);
        Transform dancer = queen.dancers[0].transform;
        Assert.InRange(dancer.position.y - queen.transform.position.y, 1.8f, 2.4f);
        float yaw = dancer.rotation.eulerAngles.y;
        Play.Feed("frames 10");
        // The dancer turns one degree per frame. After 10 frames its yaw is the old yaw plus 10,
        // modulo 360, checked to two decimals.
        Assert.Equal((yaw + 10) % 360, dancer.rotation.eulerAngles.y, 2);

        // Raising power adds one dancer per frame until the count of dancers matches the power.
        queen.power = 3;
        Play.Feed("frames 1");
        Assert.Equal(2, queen.dancers.Count);
        Play.Feed("frames 1");
        Assert.Equal(3, queen.dancers.Count);
    }

    [Fact]
    public void KeyCodesGiveTheSideOnTurnPowerAndEightDownsTakeItAway()
    {
        Game.Start("HH", 1);
        Type(konami);
        Play.Feed("frames 2");
        Piece[] pieces = GameObject.FindObjectsOfType<Piece>();
        // The code runs on white's first turn. Afterwards there are 34 pieces, the bishop at (-6,
        // -14.75) is gone and side 1 has four knights.
        Assert.Equal(34, pieces.Length);
        foreach (Piece p in pieces)
        {
            // Bishops and knights end at power 0 while every other piece of side 1 holds 1, so
            // those two types are treated as having spent it.
            bool spends = p is BishopScript || p is PonyScript;
            Assert.Equal(p.player == 1 && !spends ? 1 : 0, p.power);
        }
        Assert.Null(Play.Find<BishopScript>(-6, -14.75f));
        Assert.Equal(4, Array.FindAll(pieces, p => p is PonyScript && p.player == 1).Length);

        // Eight presses of "down" strip power from every piece on the board.
        Type("down", "down", "down", "down", "down", "down", "down", "down");
        Assert.All(GameObject.FindObjectsOfType<Piece>(), p => Assert.Equal(0, p.power));

        PawnScript pawn = Play.Aim<PawnScript>(2, -10);
        // With a pawn aimed, the code powers only that pawn; its neighbour at (-2, -10) stays at
        // 0.
        Type(konami);
        Assert.Equal(1, pawn.power);
        Assert.Equal(0, Play.Find<PawnScript>(-2, -10).power);
    }

    [Fact]
    public void PowerKeepsTheRookGoingThroughHitsAndShortensTheKingsJump()
    {
        Game.Start("HH", 1);
        PawnScript enemy = Play.Find<PawnScript>(14, 10);
        // An enemy pawn is placed on the rook's file at z 0, and the white pawn at (14, -10) is
        // moved off the board to clear the path.
        enemy.transform.position = new Vector3(14, 2, 0);
        Play.Find<PawnScript>(14, -10).transform.position = new Vector3(30, 2, 30);
        KingScript king = Play.Find<KingScript>(2, 14);
        king.transform.position = new Vector3(6, 2, 2);
        Play.Feed("frames 2");
        RookScript rook = Play.Aim<RookScript>(14, -14);
        Type(konami);
        Play.Feed("hold space", "frames 150", "release space", "frames 400");
        Assert.False(enemy);
        // With power the rook is still "jumping" after knocking the enemy out, instead of stopping
        // at the hit.
        Assert.Equal("jumping", rook.state);

        Play.Aim<KingScript>(6, 2);
        Type(konami);
        Play.Feed("hold space", "frames 1", "release space", "frames 120");
        // The king starts at z 2, and with power it ends only 1 to 2.5 units away, short of a full
        // four-unit square.
        Assert.InRange(king.transform.position.z, -0.5f, 1);
    }

    [Fact]
    public void TheAIPlaysBothSides()
    {
        Game.Start("AA", 1);
        Play.Feed("frames 2500");
        string clips = string.Join(" ", Play.Clips);
        // After 2500 frames of AI play, at least eight fillers and one full move announcement
        // (piece, file, rank) are expected.
        Assert.True(System.Text.RegularExpressions.Regex.Matches(clips, "filler").Count >= 8);
        Assert.Matches("(pawn|knight|bishop|rook|queen|king). [a-h]-. [1-8]-.", clips);
    }

    [Fact]
    public void AnAIKnightDoesNotJumpOffTheBoard()
    {
        Game.Start("AH", 1);
        PonyScript knight = Play.Find<PonyScript>(-10, -14);
        // Side 1 is the AI here. A yaw of 210 points the white knight back past its own edge, and
        // SendMessage("Clicked") starts its move.
        knight.transform.rotation = Quaternion.Euler(0, 210, 0);
        knight.SendMessage("Clicked");
        Play.Feed("frames 100");
        Assert.NotEqual("jumping", knight.state);
        // The knight is expected neither to be "jumping" nor to leave height 2, so no jump off the
        // board happened.
        Assert.Equal(2, knight.transform.position.y);
    }

    [Fact]
    public void AnAIPawnsFirstStraightMoveIsLongAtEvenOdds()
    {
        var ranks = new System.Collections.Generic.List<string>();
        // Across seeds 1 to 5, the AI's first pawn move from e2 is expected to land on rank 3 at
        // least once and on rank 4 at least once.
        for (int seed = 1; seed <= 5; seed++)
        {
            Game.Start("AH", seed);
            PawnScript e = Play.Find<PawnScript>(2, -10);
            e.SendMessage("Clicked");
            Play.Feed("frames 150");
            ranks.Add(Play.Chess.PieceToRank(e));
        }
        Assert.Contains("3", ranks);
        Assert.Contains("4", ranks);
    }

    [Fact]
    public void SquaresAreNamedOnTheBoardAndEmptyOffIt()
    {
        Game.Start("HH", 1);
        ChessScript cs = Play.Chess;
        Piece p = Play.Find<PawnScript>(2, -10);
        Func<float, float, string> name = (x, z) => { p.transform.position = new Vector3(x, 2, z); return cs.PieceToFile(p) + "|" + cs.PieceToRank(p); };
        // The x value -3 maps to file d and z value 1 to rank 5, and ±15.9 reach the a1 and h8
        // corners. Past the edges, x 16.5 gives an empty file while z -7 still names rank 3, and z
        // -21 gives an empty rank.
        Assert.Equal(new[] { "a|1", "h|8", "d|5", "|3", "e|" }, new[] { name(-15.9f, -15.9f), name(15.9f, 15.9f), name(-3, 1), name(16.5f, -7), name(2, -21) });
    }

    [Fact]
    public void PawnsPromoteAtRestInTheFarBandOfTheirOwnSide()
    {
        Game.Start("HH", 1);
        // A white pawn at z 11.5 stays a pawn while one at z 13 promotes. A black pawn promotes at
        // z -13 but not at z 13, which is its own starting side.
        Play.Find<PawnScript>(-14, -10).transform.position = new Vector3(-14, 2, 11.5f);
        Play.Find<PawnScript>(-10, -10).transform.position = new Vector3(-10, 2, 13);
        Play.Find<PawnScript>(-6, 10).transform.position = new Vector3(-6, 2, -13);
        Play.Find<PawnScript>(-2, 10).transform.position = new Vector3(-2, 2, 13);
        Play.Feed("frames 2");
        Assert.NotNull(Play.Find<PawnScript>(-14, 11.5f));
        Assert.Equal(1, Play.Find<QueenScript>(-10, 13).player);
        Assert.Equal(-1, Play.Find<QueenScript>(-6, -13).player);
        Assert.NotNull(Play.Find<PawnScript>(-2, 13));
    }
}
