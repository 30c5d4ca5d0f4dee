/*
 * A crossing tile open on all four sides, where a train keeps going straight across. The entry
 * direction is turned back into the tile's unrotated frame. That picks either a vertical pass
 * along local z or a horizontal pass along local x, both timed by mThroughTime. The next tile is
 * always the straight-ahead neighbour of the entry side.
 */
using UnityEngine;

namespace velrera
{
	public class DiamondCrossingRail : Rail {

		// Use this for initialization
		void Start () {
			init();
		}

		public override void init()
		{
			if (!mInisialized)
			{
				mConnection = RailManager.MapChipConnection.All;
				mReverse = RailManager.MapChipConnection.Upward | RailManager.MapChipConnection.Right;
				base.init();
			}
		}

		public override void getTrainPosition(out Vector3 pos, out Vector3 rot, float timer, RailManager.MapChipConnection enterPos, byte pointID, bool reverce)
		{
			// 上下左右どの方向から入ったか 
			if ((ReverseRotateDirectionFlag(enterPos) & (RailManager.MapChipConnection.Upward | RailManager.MapChipConnection.Downward)) != 0)
			{
				// 縦方向移動
				getTrainPositionStraight(out pos, out rot, timer, enterPos, pointID, reverce);
			}
			else
			{
				// 横方向移動
				getTrainPositionHorizontal(out pos, out rot, timer, enterPos, pointID, reverce);
			}
		}
		public override void getNextRailDir(out int x, out int y, RailManager.MapChipConnection enterPos, byte pointID, bool reverce)
		{
			getNextRailDirStraight(out x, out y, enterPos, pointID, reverce);
		}

		/// <summary>
		/// Works like Rail's straight helper but along local x: quotient 0 to 1 maps x from -0.4 to
		/// 0.4, e.g. a quarter of mThroughTime gives -0.2, and the offset is then rotated by the
		/// tile.
		/// </summary>
		private void getTrainPositionHorizontal(out Vector3 pos, out Vector3 rot, float timer, RailManager.MapChipConnection enterPos, byte pointID, bool reverce)
		{
			float quotient = timer / mThroughTime;
			Vector3 posRelative = new Vector3(quotient * 0.8f - 0.4f, 0f, 0f);
			posRelative = rotateToRailDirectionPos(posRelative);

			pos = posRelative + transform.position;

			Vector3 rotRelative = getRotationFromEnterPos(enterPos);
			rot = rotRelative;
	
		}


	}

}
