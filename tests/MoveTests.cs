/*
 * Checks each piece's move as a player makes it. A click aims a piece of the side on turn, mouse
 * movement turns it, and holding then releasing space launches it. The piece returns to "inactive"
 * once it has landed. Results are read as squares through PieceToFile and PieceToRank, as
 * horizontal distance through Moved, and through the names of the clips played.
 */
using UnityEngine;
using Xunit;

public class MoveTests
{
    /// <summary>
    /// Height is dropped, so only movement across the board counts. For example, a knight going
    /// from (-10, -14) to c3 at (-6, -6) covers sqrt(16 + 64) = 4√5 ≈ 8.94.
    /// </summary>
    static float Moved(Piece p, Vector3 from) => (new Vector3(p.transform.position.x, 0, p.transform.position.z) - new Vector3(from.x, 0, from.z)).magnitude;

    [Fact]
    public void ClickingAPieceOfTheSideOnTurnAimsItAndEscapeCancels()
    {
        Game.Start("HH", 1);
        PawnScript black = Play.Find<PawnScript>(2, 10);
        // Clicking a black piece on white's turn neither aims it nor changes the game state.
        Play.Click(black.transform.position);
        Assert.Equal("inactive", black.state);
        Assert.Equal("moving", Play.Chess.state);

        PawnScript white = Play.Aim<PawnScript>(2, -10, 0);
        Assert.Equal("inactive", Play.Chess.state);
        // Escape cancels the aim, which puts both the piece and the game back to their pre-aim
        // states.
        Play.Feed("hold escape", "frames 1", "release escape", "frames 1");
        Assert.Equal("inactive", white.state);
        Assert.Equal("moving", Play.Chess.state);
    }

    [Fact]
    public void PawnJumpsOneSquareOrTwoOnALongFirstPressAndNotSideways()
    {
        Game.Start("HH", 1);
        PawnScript e = Play.Aim<PawnScript>(2, -10, 0);
        // A two-frame press moves the pawn one square, from e2 to e3, and is announced as filler,
        // pawn, file and rank.
        Play.Feed("hold space", "frames 2", "release space", "frames 60");
        Assert.Equal("inactive", e.state);
        Assert.Equal(new[] { "e", "3" }, new[] { Play.Chess.PieceToFile(e), Play.Chess.PieceToRank(e) });
        Assert.Matches("^filler. pawn. e-. 3-.$", string.Join(" ", Play.Clips));

        Play.Feed("frames 60");
        PawnScript black = Play.Aim<PawnScript>(-2, 10, 0);
        // A 20-frame press on a pawn's first move counts as long, so the pawn goes two squares
        // from d7 to d5.
        Play.Feed("hold space", "frames 20", "release space", "frames 60");
        Assert.Equal("5", Play.Chess.PieceToRank(black));

        Play.Feed("frames 60");
        PawnScript h = Play.Aim<PawnScript>(14, -10, 90);
        // A sideways heading is refused: the pawn stays in "aim" and does not move.
        Play.Feed("hold space", "frames 2", "release space", "frames 10");
        Assert.Equal("aim", h.state);
        Assert.Equal(-10, h.transform.position.z);
    }

    [Fact]
    public void PawnCapturesDiagonallyAndTheFlungEnemyIsKnockedOut()
    {
        Game.Start("HH", 1);
        PawnScript enemy = Play.Find<PawnScript>(-2, 10);
        // The enemy is put diagonally ahead at (-2, -6), the square the -45 degree heading from
        // (2, -10) reaches.
        enemy.transform.position = new Vector3(-2, 2, -6);
        Play.Feed("frames 1");
        Play.Aim<PawnScript>(2, -10, -45);
        Play.Feed("hold space", "frames 2", "release space", "frames 200");
        Assert.False(enemy);
        Assert.Equal(31, GameObject.FindObjectsOfType<Piece>().Length);
        // Two pawn clips are expected, one for the capture and one for the moving pawn's landing
        // square.
        Assert.Equal(2, System.Array.FindAll(Play.Clips, c => c.StartsWith("pawn")).Length);
    }

    [Fact]
    public void KnightLandsAKnightMoveAway()
    {
        Game.Start("HH", 1);
        PonyScript knight = Play.Aim<PonyScript>(-10, -14, 30);
        Vector3 from = knight.transform.position;
        Play.Feed("hold space", "frames 1", "release space", "frames 100");
        // The landing distance may be off by one unit either side of the exact 4√5.
        Assert.InRange(Moved(knight, from), 4 * Mathf.Sqrt(5) - 1, 4 * Mathf.Sqrt(5) + 1);
        Assert.Equal("c3", Play.Chess.PieceToFile(knight) + Play.Chess.PieceToRank(knight));
        Assert.Contains("knight", string.Join(" ", Play.Clips));
    }

    [Fact]
    public void BishopSlidesAsFarAsSpaceWasHeldAndALongHoldCancels()
    {
        Game.Start("HH", 1);
        // The bishop is moved to open ground at (-6, -6) so that its 45-degree slide is not
        // blocked.
        Play.Find<BishopScript>(-6, -14.75f).transform.position = new Vector3(-6, 2, -6);
        BishopScript bishop = Play.Aim<BishopScript>(-6, -6, 45);
        Vector3 from = bishop.transform.position;
        GameObject crosshair = bishop.transform.Find("CrossHair").gameObject;
        Play.Feed("hold space", "frames 50");
        Assert.True(crosshair.GetComponent<SpriteRenderer>().enabled);
        // After 50 frames of holding, the crosshair is 9.5 to 11 units ahead, and the slide after
        // release covers the same distance.
        Assert.InRange(Vector3.Dot(crosshair.transform.position - from, bishop.transform.forward), 9.5f, 11);
        Play.Feed("release space", "frames 300");
        Assert.Equal("inactive", bishop.state);
        Assert.InRange(Moved(bishop, from), 9.5f, 11);
        Assert.Contains("bishop", string.Join(" ", Play.Clips));

        Play.Feed("frames 100");
        BishopScript black = Play.Aim<BishopScript>(6, 14.75f, 45);
        // A 200-frame hold cancels the move: the bishop stays in "aim" and the immediate turn is
        // still black's.
        Play.Feed("hold space", "frames 200", "release space", "frames 10");
        Assert.Equal("aim", black.state);
        Assert.Equal(-1, Play.Chess.immediateturn);
    }

    [Fact]
    public void RookKnocksAnEnemyAwayAndIsStoppedByAFriend()
    {
        Game.Start("HH", 1);
        // Removing the white pawn on the rook's file lets the enemy placed at (-14, -6) be the
        // first thing in its path.
        Play.Remove(-14, -10);
        PawnScript enemy = Play.Find<PawnScript>(-14, 10);
        enemy.transform.position = new Vector3(-14, 2, -6);
        Play.Feed("frames 1");
        RookScript rook = Play.Aim<RookScript>(-14, -14, 0);
        Play.Feed("hold space", "frames 100", "release space", "frames 10");
        // Ten frames after the release the rook is still "jumping". It only settles after the
        // knockout.
        Assert.Equal("jumping", rook.state);
        Play.Feed("frames 300");
        Assert.False(enemy);
        Assert.Equal("inactive", rook.state);

        Play.Feed("frames 60");
        RookScript black = Play.Aim<RookScript>(14, 14, 0);
        PawnScript friend = Play.Find<PawnScript>(14, 10);
        // Black's rook has its own pawn at (14, 10) directly in front. It is expected to stop, and
        // the pawn to survive.
        Play.Feed("hold space", "frames 100", "release space", "frames 60");
        Assert.Equal("inactive", black.state);
        Assert.Contains("rook", string.Join(" ", Play.Clips));
        Play.Feed("frames 200");
        Assert.True(friend);
    }

    [Fact]
    public void QueenStopsAtTheFirstEnemyOrFriendAtPowerZero()
    {
        Game.Start("HH", 1);
        Play.Remove(-2, -10);
        PawnScript enemy = Play.Find<PawnScript>(-6, 10);
        enemy.transform.position = new Vector3(-2, 2, 2);
        Play.Feed("frames 1");
        QueenScript queen = Play.Aim<QueenScript>(-2, -14, 0);
        Play.Feed("hold space", "frames 150", "release space", "frames 400");
        Assert.False(enemy);
        Assert.Equal("inactive", queen.state);
        // The queen at power 0 stops short of or at the enemy's z of 2, and the enemy is knocked
        // out.
        Assert.InRange(queen.transform.position.z, -5, 2);

        Play.Feed("frames 60");
        QueenScript black = Play.Aim<QueenScript>(-2, 14, 0);
        Play.Feed("hold space", "frames 100", "release space", "frames 40");
        Assert.Equal("inactive", black.state);
        Assert.True(Play.Find<PawnScript>(-2, 10));
    }

    [Fact]
    public void KingJumpsOneSquareStraightOrDiagonally()
    {
        Game.Start("HH", 1);
        KingScript king = Play.Find<KingScript>(2, -14);
        // Both kings are moved to open squares. A heading of 0 takes the white king from c4 one
        // square to c5.
        king.transform.position = new Vector3(-6, 2, -2);
        Play.Find<KingScript>(2, 14).transform.position = new Vector3(6, 2, 2);
        Play.Feed("frames 1");
        Play.Aim<KingScript>(-6, -2, 0);
        Play.Feed("hold space", "frames 1", "release space", "frames 100");
        Assert.Equal("c5", Play.Chess.PieceToFile(king) + Play.Chess.PieceToRank(king));

        Play.Feed("frames 100");
        KingScript black = Play.Aim<KingScript>(6, 2, 45);
        Play.Feed("hold space", "frames 1", "release space", "frames 100");
        // At 45 degrees the black king moves diagonally, one square from f5 to e4.
        Assert.Equal("e4", Play.Chess.PieceToFile(black) + Play.Chess.PieceToRank(black));
    }

    [Fact]
    public void PawnOnTheFarRankBecomesAQueenOfItsSide()
    {
        Game.Start("HH", 1);
        // Clearing the black pawn and the black piece behind it leaves the square at z 13.5 free
        // for the promoted pawn.
        Play.Remove(6, 10);
        Play.Remove(6, 14.75f);
        PawnScript pawn = Play.Find<PawnScript>(6, -10);
        pawn.transform.position = new Vector3(6, 2, 10);
        Play.Aim<PawnScript>(6, 10, 0);
        Play.Feed("hold space", "frames 2", "release space", "frames 100");
        Assert.False(pawn);
        // The pawn object is destroyed, and a queen of its own side appears at (6, 13.5).
        QueenScript queen = Play.Find<QueenScript>(6, 13.5f);
        Assert.Equal(1, queen.player);
        Assert.Contains("A_pawn_has_been_promoted_1", Play.Clips);
    }
}
