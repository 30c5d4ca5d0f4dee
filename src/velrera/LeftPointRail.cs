/*
 * A switch tile that either runs straight or turns left, with an arrow child showing its current
 * setting. When reverce is false, mPointID picks the straight or curved path. When reverce is
 * true, the entry side in the unrotated frame picks it and the setting is ignored. getPointID
 * reports the same choice that getTrainPosition and getNextRailDir branch on, and ChangePoint
 * flips the setting and swaps the arrow.
 */
using UnityEngine;

namespace velrera
{
	public class LeftPointRail : PointRail {

		[SerializeField] private bool DefaultPointState = false;

		// Use this for initialization
		void Start () {

			init();

		}

		public override void init()
		{
			if (!mInisialized)
			{
				// Snapping here, ahead of the snap inside base.init, makes the arrow created below
				// sit at the tile's final grid position.
				AdjustPosition();


				// 上・左・下
				mConnection = RailManager.MapChipConnection.Upward | RailManager.MapChipConnection.Left | RailManager.MapChipConnection.Downward;
				// 上・左
				mReverse = RailManager.MapChipConnection.Upward | RailManager.MapChipConnection.Left;

				// The inspector default only applies on first init; ChangePoint toggles the value
				// from there.
				if (DefaultPointState) { mPointID = 1; }

				GameObject preArrow;
				if (mPointID == 0)
				{
					preArrow = Resources.Load("velrera/Prefabs/ArrowS") as GameObject;
				}
				else
				{
					preArrow = Resources.Load("velrera/Prefabs/ArrowL") as GameObject;
				}
				mArrow = Instantiate(preArrow, transform.position + ArrowPos, transform.rotation) as GameObject;
				mArrow.transform.parent = transform;

				// base.init runs last so PointRail.init finds mArrow already made when it
				// recolours a locked arrow, and so the connection masks set above get rotated.
				base.init();
			}
		}

		public override void getTrainPosition(out Vector3 pos, out Vector3 rot, float timer, RailManager.MapChipConnection enterPos, byte pointID, bool reverce)
		{

			// In reverse, an Upward entry in the unrotated frame takes the straight track and any
			// other side takes the curve.
			if (reverce)
			{
				if (ReverseRotateDirectionFlag(enterPos) == RailManager.MapChipConnection.Upward)
				{
					getTrainPositionStraight(out pos, out rot, timer, enterPos, pointID, reverce);
				}
				else
				{
					getTrainPositionLeftCurve(out pos, out rot, timer, enterPos, pointID, reverce);
				}
			}
			else
			{
				if (pointID == 0)
				{
					getTrainPositionStraight(out pos, out rot, timer, enterPos, pointID, reverce);
				}
				else
				{
					getTrainPositionLeftCurve(out pos, out rot, timer, enterPos, pointID, reverce);
				}
			}
		}

		public override void getNextRailDir(out int x, out int y, RailManager.MapChipConnection enterPos, byte pointID, bool reverce)
		{
			if (reverce)
			{
				// 上や左から入った場合の設定
				if (ReverseRotateDirectionFlag(enterPos) == RailManager.MapChipConnection.Upward)
				{
					getNextRailDirStraight(out x, out y, enterPos, pointID, reverce);
				}
				else
				{
					getNextRailDirLeftCurve(out x, out y, enterPos, pointID, reverce);
				}
			}
			else
			{
				if (pointID == 0)
				{
					getNextRailDirStraight(out x, out y, enterPos, pointID, reverce);
				}
				else
				{
					getNextRailDirLeftCurve(out x, out y, enterPos, pointID, reverce);
				}
			}
		}

		protected override void ChangePoint()
		{
			// A Locked switch ignores the request entirely, with no sound and no change.
			if (!Locked)
			{
				Sound.SE.PlayByOrder(changeRailSoundName, transform.position, -1);

				// 分岐器切り替え
				mPointID = (mPointID > 0) ? (byte)0 : (byte)1;

				// Any nonzero setting becomes 0 and 0 becomes 1, and the old arrow is replaced by
				// the prefab for the new setting at the same offset, parented to the tile.
				Destroy(mArrow);

				GameObject preArrow;
				if (mPointID == 0)
				{
					preArrow = Resources.Load("velrera/Prefabs/ArrowS") as GameObject;
				}
				else
				{
					preArrow = Resources.Load("velrera/Prefabs/ArrowL") as GameObject;
				}

				mArrow = Instantiate(preArrow, transform.position + ArrowPos, transform.rotation) as GameObject;
				mArrow.transform.parent = transform;

			}
		}

		public override byte getPointID(RailManager.MapChipConnection enterPos, bool reverse)
		{
			// In reverse, this returns 0 for an Upward entry and 1 otherwise, matching the branch
			// getTrainPosition takes.
			if (reverse)
			{
				if (ReverseRotateDirectionFlag(enterPos) == RailManager.MapChipConnection.Upward)
				{
					return 0;
				}
				else
				{
					return 1;
				}
			}
			else
			{
				return mPointID;
			}
		}

	}

}
