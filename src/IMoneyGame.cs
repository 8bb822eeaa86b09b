/*
 * Describes a money game with id, name, settable cost and player count, level, and collection.
 */
using UnityEngine;

public interface IMoneyGame
{
	string Id{ get; }

	string Name{ get; }

	int Cost { get; set; }

	int CountPlayers { get; set; }

	int Level{ get; }

	MoneyGameCollection Collection{ get; set; }

}
