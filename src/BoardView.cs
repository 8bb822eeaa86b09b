using System;
using System.Collections.Generic;
using ru.evrevex.logic;
using UnityEngine;

/// <summary>
/// The board: a ChipView for every chip, the points that take a tap and the pip counts. Points 0-11
/// run along the bottom edge, 12-23 along the top, and 24/25 are white's and black's trays.
/// </summary>
public class BoardView : AssignerBase, IAssigner {

	public GameObject ChipPrefab;
	public TextMesh BoardText, WhitePips, BlackPips;
	public float PointWidth = 1f, ChipHeight = 0.5f;

	private readonly List<ChipView> chips = new List<ChipView>();
	private readonly Dictionary<ChipView, Queue<Vector3>> pendingMoves = new Dictionary<ChipView, Queue<Vector3>>();
	private int[] activePoints = new int[0];
	private bool chipSelected;

	protected override void HandleOnGlobalEvent(object sender, LogicEventArgs args) {
		switch (args.EventName) {
		case "on_create_game":
			CreateChips();
			SendActiveLogic("end_game_created");
			break;
		case "on_restore_chips":
			foreach (object chip in args.Args)
				Place((ChipModel)chip);
			ShowBoard();
			SendActiveLogic("end_chip_restored");
			break;
		case "on_mv_ch":
			MoveChip((ChipModel)args.Args[0], (int)args.Args[1], (int)args.Args[2]);
			break;
		case "on_active_player":
			chipSelected = false;
			activePoints = (int[])args.Args[0];
			ShowBoard();
			break;
		case "on_active_moves":
			activePoints = (int[])args.Args[0];
			chipSelected = activePoints.Length > 0;
			ShowBoard();
			break;
		case "on_set_pips":
			int[] pips = (int[])args.Args[0];
			WhitePips.text = pips[0].ToString();
			BlackPips.text = pips[1].ToString();
			break;
		case "on_set_pl_pips":
			((int)args.Args[0] == 0 ? WhitePips : BlackPips).text = args.Args[1].ToString();
			break;
		}
	}

	/// <summary>
	/// A tap on a point that takes one reports it; any other tap while a chip is selected reports a
	/// refused target.
	/// </summary>
	public void Tap(int point) {
		if (Array.IndexOf(activePoints, point) >= 0)
			SendActiveLogic("end_position_clicked", point);
		else if (chipSelected)
			SendActiveLogic("end_disable_position_clicked", point);
	}

	private void CreateChips() {
		foreach (ChipView chip in chips)
			Destroy(chip.gameObject);
		chips.Clear();
		pendingMoves.Clear();
		activePoints = new int[0];
		chipSelected = false;
		foreach (ChipModel model in Nardi.Instance.Chips) {
			ChipView chip = ((GameObject)Instantiate(ChipPrefab)).GetComponent<ChipView>();
			chip.Init(model);
			chip.OnMoved += HandleOnChipMoved;
			chips.Add(chip);
			pendingMoves.Add(chip, new Queue<Vector3>());
			Place(model);
		}
		ShowBoard();
	}

	private void Place(ChipModel model) {
		model.view.transform.position = PointPosition(model.Pos, model.CPos);
	}

	/// <summary>
	/// A chip moves one step at a time; each finished step is answered with end_chip_moved.
	/// </summary>
	private void MoveChip(ChipModel model, int pos, int height) {
		ChipView chip = model.view;
		pendingMoves[chip].Enqueue(PointPosition(pos, height));
		if (!chip.isMoving && pendingMoves[chip].Count == 1)
			chip.Move(pendingMoves[chip].Peek(), true, 0);
	}

	private void HandleOnChipMoved(object sender, EventArgs e) {
		ChipView chip = (ChipView)sender;
		pendingMoves[chip].Dequeue();
		if (pendingMoves[chip].Count > 0)
			chip.Move(pendingMoves[chip].Peek(), true, 0);
		ShowBoard();
		SendActiveLogic("end_chip_moved", chip.Player);
	}

	private Vector3 PointPosition(int pos, int height) {
		if (pos >= 24)
			return new Vector3(13 * PointWidth, (pos == 24 ? -5 : 5) * ChipHeight * 2 + (pos == 24 ? height : -height) * ChipHeight / 2, 0);
		if (pos < 12)
			return new Vector3((11 - pos) * PointWidth, -5 * ChipHeight * 2 + height * ChipHeight, 0);
		return new Vector3((pos - 12) * PointWidth, 5 * ChipHeight * 2 - height * ChipHeight, 0);
	}

	/// <summary>
	/// The board as text: each side's points with their chip counts (the player's own side has the
	/// colour chosen in the settings), then the points that take a tap.
	/// </summary>
	private void ShowBoard() {
		string[] side = PlayerPrefs.GetInt("side", 0) == 0 ? new[] { "white", " | black" } : new[] { "black", " | white" };
		string text = string.Empty;
		for (int player = 0; player < 2; player++) {
			text += side[player];
			for (int pos = 0; pos < 26; pos++) {
				int count = 0;
				foreach (ChipView chip in chips)
					if (chip.Pos == pos && chip.Player == player)
						count++;
				if (count > 0)
					text += " " + pos + ":" + count;
			}
		}
		if (activePoints.Length > 0)
			text += " | tap " + string.Join(" ", activePoints);
		BoardText.text = text;
	}
}
