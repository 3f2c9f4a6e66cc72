/*
 * Checks GoodDirection of each piece type directly, without moving anything. The helper sets a
 * piece's yaw and power, then calls the check of the piece's concrete type.
 */
using UnityEngine;
using Xunit;

public class RuleTests
{
    /// <summary>
    /// Any type not matched above is cast to KingScript, so a piece of another type would throw
    /// InvalidCastException.
    /// </summary>
    static bool Good(Piece p, float yaw, int power = 0)
    {
        p.transform.rotation = Quaternion.Euler(0, yaw, 0);
        p.power = power;
        if (p is PawnScript pawn) return pawn.GoodDirection();
        if (p is PonyScript pony) return pony.GoodDirection();
        if (p is BishopScript bishop) return bishop.GoodDirection();
        if (p is RookScript rook) return rook.GoodDirection();
        if (p is QueenScript queen) return queen.GoodDirection();
        return ((KingScript)p).GoodDirection();
    }

    [Fact]
    public void EachPieceAcceptsOnlyItsHeadings()
    {
        Game.Start("HH", 1);
        Piece knight = Play.Find<PonyScript>(-10, -14), bishop = Play.Find<BishopScript>(-6, -14.75f);
        Piece rook = Play.Find<RookScript>(-14, -14), queen = Play.Find<QueenScript>(-2, -14), king = Play.Find<KingScript>(2, -14);
        // In the checked cases, headings up to 4.5 degrees past a legal direction pass (49.5 for
        // the bishop, 355.5 for the rook), while 6 degrees off (the bishop's 51) fails.
        Assert.Equal(new[] { true, true, false, true, false }, new[] { Good(knight, 22), Good(knight, 338), Good(knight, 45), Good(knight, 239), Good(knight, 0) });
        Assert.Equal(new[] { true, false, true, false }, new[] { Good(bishop, 49.5f), Good(bishop, 51), Good(bishop, 220.5f), Good(bishop, 0) });
        Assert.Equal(new[] { true, true, false, true }, new[] { Good(rook, 4.5f), Good(rook, 355.5f), Good(rook, 45), Good(rook, 270) });
        // Power widens the queen's window: 36 passes at power 1, and 20 fails at power 2 but
        // passes at power 3.
        Assert.Equal(new[] { true, false, true, true, false, true }, new[] { Good(queen, 40.5f), Good(queen, 39), Good(queen, 356), Good(queen, 36, 1), Good(queen, 20, 2), Good(queen, 20, 3) });
        Assert.Equal(new[] { true, true, false, true }, new[] { Good(king, 352), Good(king, 37), Good(king, 20), Good(king, 269) });
    }

    [Fact]
    public void PawnWalksIntoFreeSquaresAndCapturesOnlyAnEnemyInReach()
    {
        Game.Start("HH", 1);
        PawnScript pawn = Play.Find<PawnScript>(2, -10);
        // Moving the pawn to (2, -2) puts empty squares on all sides, so only the heading rules
        // decide.
        pawn.transform.position = new Vector3(2, 2, -2);
        Assert.True(Good(pawn, 0));
        Assert.False(Good(pawn, 90));
        Assert.False(Good(pawn, 180));
        // A backward heading passes only with power 1.
        Assert.True(Good(pawn, 180, 1));
        Assert.False(Good(pawn, 45));

        PawnScript enemy = Play.Find<PawnScript>(6, 10);
        enemy.transform.position = new Vector3(6, 2, 2);
        // A diagonal needs an enemy on it. The enemy at (6, 2) makes 45 degrees pass, and a friend
        // beside the path at (6, -2) does not block.
        Assert.True(Good(pawn, 45));
        PawnScript friend = Play.Find<PawnScript>(6, -10);
        friend.transform.position = new Vector3(6, 2, -2);
        Assert.True(Good(pawn, 45));
        // A friend at (4, 0) sits on the diagonal between the pawn and the enemy, which blocks the
        // capture.
        friend.transform.position = new Vector3(4, 2, 0);
        Assert.False(Good(pawn, 45));

        // An enemy straight ahead at (2, 3) blocks the forward move.
        enemy.transform.position = new Vector3(2, 2, 3);
        Assert.False(Good(pawn, 0));
    }
}
