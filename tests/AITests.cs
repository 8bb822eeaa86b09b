using System.Collections.Generic;
using System.Linq;
using Xunit;

namespace Tests
{
    /// <summary>
    /// The computer opponent on positions laid with TESTNardi, black (the computer) to move. Uses the
    /// shared Nardi.Instance, so it runs in the "Nardi.Instance" collection.
    /// </summary>
    [Collection("Nardi.Instance")]
    public class AITests
    {
        static Nardi Lay(int[] white, int[] black, int d1, int d2)
        {
            var n = RulesTests.Lay(white, black, d1, d2);
            n.Player = n.Computer;
            return n;
        }

        /// <summary>
        /// Runs the AI as Game.DoAI does and returns its from/to list.
        /// </summary>
        static int[] Play(Nardi n)
        {
            IAI ai = new AI();
            ai.Init();
            ai.moves = n.Dices.ToArray();
            ai.maxChain = 0;
            ai.BoardPrepass();
            var tree = new Dictionary<int, List<MovesTree>>();
            ai.GenerateMoves(1, false, 0, tree);
            ai.moves = new int[0];
            ai.BoardPostpass(tree, -1);
            return ai.moves;
        }

        /// <summary>
        /// Replays the chain through the rules on a fresh copy of the position: every step must be
        /// allowed, and afterwards no die may be left that the rules would still let black use.
        /// </summary>
        static void AssertLegal(int[] white, int[] black, int d1, int d2, int steps)
        {
            var m = Play(Lay(white, black, d1, d2));
            Assert.Equal(steps * 2, m.Length);
            var n = Lay(white, black, d1, d2);
            for (int i = 0; i < m.Length; i += 2)
                Assert.True(n.MoveRules.MoveChipCheck(n.Board.units[m[i]].Peek(), m[i + 1]), "step " + m[i] + "->" + m[i + 1]);
            Assert.Empty(n.Dices);
        }

        [Fact]
        public void ChosenChainIsLegalAndUsesTheDice()
        {
            int[] white = { 3, 5, 7, 8, 14 };
            int[] black = { 13, 15, 16, 19 };
            AssertLegal(white, black, 5, 3, 2);
            AssertLegal(white, black, 4, 4, 4);
        }

        [Fact]
        public void BearingOffIsPreferred()
        {
            var black = Enumerable.Repeat(6, 14).Concat(new[] { 11 }).ToArray();
            var m = Play(Lay(new int[0], black, 2, 1));
            Assert.Equal(4, m.Length);
            Assert.Contains(25, m);
        }

        [Fact]
        public void NoLegalMoveGivesNoMoves()
        {
            var n = Lay(new[] { 13, 14 }, new int[0], 2, 1);
            Assert.False(n.MoveRules.CheckPossibleMoves(n.MoveRules.GetPlayerChipsPositions(1).ToArray()));
            Assert.Empty(Play(n));
        }

        [Fact]
        public void DoubleResponseFollowsThePosition()
        {
            IAI ai = new AI();
            Lay(new int[0], Enumerable.Repeat(8, 15).ToArray(), 1, 2);
            ai.Init();
            int won = ai.ResponseToDouble(2);
            Lay(Enumerable.Repeat(20, 15).ToArray(), new int[0], 1, 2);
            int lost = ai.ResponseToDouble(2);
            Assert.True(won > 0);
            Assert.Equal(0, lost);
        }
    }
}
