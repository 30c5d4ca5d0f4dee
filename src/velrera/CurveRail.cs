/*
 * A quarter-turn rail tile. It declares a Downward-plus-Right connection, which Rail.init then
 * rotates to the placed angle, and hands train positioning and next-tile lookup to Rail's
 * right-curve helpers.
 */
using UnityEngine;

namespace velrera
{
	public class CurveRail : Rail {

		// Use this for initialization
		void Start () {
			init();
		}

		public override void init()
		{
			if (!mInisialized)
			{
				mConnection = RailManager.MapChipConnection.Downward | RailManager.MapChipConnection.Right;
				// The shared curve helpers test the entry side against this mask to decide which
				// way the heading turns.
				mReverse = RailManager.MapChipConnection.Right;
				base.init();
			}
		}
		public override void getTrainPosition(out Vector3 pos, out Vector3 rot, float timer, RailManager.MapChipConnection enterPos, byte pointID, bool reverce)
		{
			getTrainPositionRightCurve(out pos, out rot, timer, enterPos, pointID, reverce);
		}
		public override void getNextRailDir(out int x, out int y, RailManager.MapChipConnection enterPos, byte pointID, bool reverce)
		{
			getNextRailDirRightCurve(out x, out y, enterPos, pointID, reverce);
		}

	}

}
