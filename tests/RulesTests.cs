/*
 * Checks the move rules directly on Nardi.Instance, without the scene. Lay builds a position and
 * the dice, and each test asks MoveRules for targets, makes moves with MoveChipCheck and reads
 * counts and scores. Point 0 is white's head and 12 is black's, as in the game tests' board lines.
 * GetPossibleMovesForChip lists the chip's own point first, then the points it can reach.
 */
using System.Linq;
using Xunit;

namespace Tests
{
    /// <summary>
    /// Long-nardi rules on positions laid with TESTNardi. Uses the shared Nardi.Instance, so it runs
    /// in the "Nardi.Instance" collection.
    /// </summary>
    [Collection("Nardi.Instance")]
    public class RulesTests
    {
        /// <summary>
        /// Lays white and black chips (others stay on their heads), white to move with the dice.
        /// </summary>
        internal static Nardi Lay(int[] white, int[] black, int d1, int d2)
        {
            TESTNardi.SetChips(white, black);
            // IsTEST is true only around Init, so that one initialisation picks up the laid chips.
            TESTNardi.IsTEST = true;
            var n = Nardi.Instance;
            n.Init();
            TESTNardi.IsTEST = false;
            foreach (var u in n.Board.units.Where(u => u.Count == 0))
                u.Clear();
            // With FirstRoll off, only one chip may leave the head; tests that need the first-roll
            // exception turn it back on.
            n.FirstRoll = false;
            n.SetDices(d1, d2);
            return n;
        }

        static ChipModel Top(Nardi n, int pos)
        {
            return n.Board.units[pos].Peek();
        }

        [Fact]
        public void OnlyOneChipLeavesTheHeadPerTurn()
        {
            var n = Lay(new int[0], new int[0], 5, 3);
            // With dice 5 and 3 the head chip reaches 3, 5 or 8 (5 + 3).
            Assert.Equal(new[] { 0, 3, 5, 8 }, n.MoveRules.GetPossibleMovesForChip(Top(n, 0)));
            Assert.True(n.MoveRules.MoveChipCheck(Top(n, 0), 5));
            Assert.Equal(1, n.TakenFromHead);
            // After one chip has left the head, TakenFromHead is 1 and the head offers only its
            // own point.
            Assert.Equal(new[] { 0 }, n.MoveRules.GetPossibleMovesForChip(Top(n, 0)));
            // The moved chip keeps the 3, and 5 + 3 = 8.
            Assert.Equal(new[] { 5, 8 }, n.MoveRules.GetPossibleMovesForChip(Top(n, 5)));
        }

        [Fact]
        public void FirstRollSixesTakeTwoChipsFromTheHead()
        {
            var n = Lay(new int[0], new int[0], 6, 6);
            n.FirstRoll = true;
            Assert.True(n.MoveRules.MoveChipCheck(Top(n, 0), 6));
            Assert.Equal(new[] { 0, 6 }, n.MoveRules.GetPossibleMovesForChip(Top(n, 0)));
            Assert.True(n.MoveRules.MoveChipCheck(Top(n, 0), 6));
            // Two chips sit on 6; the other sixes cannot be played, because 12 holds black's head
            // and no third chip may leave, so no move is left.
            Assert.False(n.MoveRules.CheckPossibleMoves(n.MoveRules.GetPlayerChipsPositions(0).ToArray()));
            n.MoveRules.UndoMoveCheck();
            n.MoveRules.UndoMoveCheck();
            n.FirstRoll = false;
            n.MoveRules.MoveChipCheck(Top(n, 0), 6);
            // After both moves are undone and FirstRoll is off, only one chip may leave the head.
            Assert.Equal(new[] { 0 }, n.MoveRules.GetPossibleMovesForChip(Top(n, 0)));
        }

        [Fact]
        public void NoLandingOnAnOpponentPoint()
        {
            var n = Lay(new[] { 1 }, new[] { 4 }, 5, 3);
            Assert.False(n.MoveRules.CanPlace(Top(n, 1), 4));
            // Point 4 holds a black chip, so from 1 only 6 (1 + 5) and 9 (1 + 5 + 3) remain.
            Assert.Equal(new[] { 1, 6, 9 }, n.MoveRules.GetPossibleMovesForChip(Top(n, 1)));
        }

        [Fact]
        public void SixBlockWithNoOpponentAheadIsRefused()
        {
            // The head and points 1..4 are white; a chip on 5 would close 0..5.
            var n = Lay(new[] { 1, 2, 3, 4 }, new int[0], 5, 2);
            Assert.True(n.MoveRules.IsItBlock(0, 5, 0));
            // White would hold six points in a row, 0 to 5, with no black chip ahead, so 5 is left
            // out while 2 and 7 stay.
            Assert.Equal(new[] { 0, 2, 7 }, n.MoveRules.GetPossibleMovesForChip(Top(n, 0)));
            // A black chip on 8, beyond those points, makes the same six-point row allowed.
            n = Lay(new[] { 1, 2, 3, 4 }, new[] { 8 }, 5, 2);
            Assert.False(n.MoveRules.IsItBlock(0, 5, 0));
            Assert.Contains(5, n.MoveRules.GetPossibleMovesForChip(Top(n, 0)));
        }

        [Fact]
        public void HigherDieIsForcedWhenOnlyOneCanBeUsed()
        {
            var n = Lay(new[] { 10 }, new[] { 21 }, 6, 5);
            // TakenFromHead = 1 keeps the head chips still, leaving the chip on 10 as the only
            // mover.
            n.TakenFromHead = 1;
            Assert.Equal(new[] { 10, 16 }, n.MoveRules.GetPossibleMovesForChip(Top(n, 10)));
            // Only one die can be played here: 16 + 5 and 15 + 6 both land on black's 21. So the
            // higher die is forced and 15 is disallowed.
            Assert.Contains(15, n.MoveRules.MaxMoveDisallowed);
        }

        [Fact]
        public void BearingOffOnlyFromAFullHome()
        {
            var n = Lay(new[] { 17, 18, 18, 19, 19, 20, 20, 21, 21, 22, 22, 23, 23, 23, 23 }, new int[0], 6, 1);
            // The chip on 17 is outside home, so 14 chips count as home and bearing off is not yet
            // allowed.
            Assert.Equal(14, n.MoveRules.CountInHomeFull(0));
            Assert.Equal(new[] { 23 }, n.MoveRules.GetPossibleMovesForChip(Top(n, 23)));
            Assert.True(n.MoveRules.MoveChipCheck(Top(n, 17), 18));
            // After 17 moves to 18 with the 1, the 6 bears off from 18, shown as 24.
            Assert.Equal(new[] { 18, 24 }, n.MoveRules.GetPossibleMovesForChip(Top(n, 18)));
            // 23 still cannot use the 6 while a chip farther back, on 18, can use it exactly.
            Assert.Equal(new[] { 23 }, n.MoveRules.GetPossibleMovesForChip(Top(n, 23)));
        }

        [Fact]
        public void MarsWhenTheLoserBoreOffNothing()
        {
            var all = Enumerable.Repeat(24, 15).ToArray();
            var n = Lay(all, new int[0], 1, 2);
            // All fifteen white chips on 24 and nothing borne off by black is a mars: 2 for the
            // win and 2 for the loss.
            Assert.Equal(2, n.MoveRules.GetScoreWin(0));
            Assert.Equal(2, n.MoveRules.GetScoreLose(1));
            n = Lay(all, new[] { 25 }, 1, 2);
            // One black chip laid at 25 brings the win down to 1 point, so that chip counts as
            // borne off.
            Assert.Equal(1, n.MoveRules.GetScoreWin(0));
        }
    }
}
