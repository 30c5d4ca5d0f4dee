/*
 * Shared base for grid rail tiles. On init it snaps the object to the map grid and to a multiple
 * of 90 degrees, rotates the subclass's four-bit connection masks by that turn, and registers the
 * tile with RailManager at its grid cell. A train then calls getTrainPosition with a timer running
 * from 0 to mThroughTime to get a world position and heading, and getNextRailDir for the grid step
 * to the next tile. Subclasses choose among the protected straight and curve helpers, using
 * ReverseRotateDirectionFlag to turn an entry direction back into the unrotated frame.
 */
using UnityEngine;
using System;

namespace velrera
{
	public abstract class Rail : MonoBehaviour {

		/// <summary>
		/// Makes repeated init calls do nothing after the first.
		/// </summary>
		protected bool mInisialized = false;
		protected Vector3 ArrowPos = new Vector3(0, 0.03f, 0);
		protected RailManager.MapChipConnection mConnection;
		protected RailManager.MapChipConnection mReverse;
		/// <summary>
		/// Switch setting; LeftPointRail treats 0 as straight and any other value as the curve.
		/// </summary>
		protected byte mPointID = 0;
		/// <summary>
		/// Quarter turns of the snapped y rotation, shared by both mask rotations.
		/// </summary>
		protected byte mRot;

		[SerializeField]
		protected float mThroughTime = 3.0f;

		protected String changeRailSoundName = "foley_prop_gear_my_a_01";

		// Use this for initialization
		protected void Start () {
			gameObject.layer = LayerMask.NameToLayer("Rail");
			init();
		}

		public virtual void init()
		{
			if (!mInisialized)
			{
				AdjustPosition();
				// Order matters here. Subclasses fill mConnection and mReverse before calling
				// init, the rotation must be snapped before RotateConnection reads it, and the
				// masks must be rotated before they are registered.
				RotateConnection();
				SendInfoToManager();
				mInisialized = true;
			}
		}
	
		protected void AdjustPosition()
		{
			// 座標を0.8区切りに
			Vector3 mapposition = transform.position;
			mapposition.x = RailManager.MapChipSize * Mathf.Round(mapposition.x / RailManager.MapChipSize);
			mapposition.z = RailManager.MapChipSize * Mathf.Round(mapposition.z / RailManager.MapChipSize);
			mapposition.y = 0;
			transform.position = mapposition;

			// 角度を90度区切りに
			Vector3 mapRotation = transform.rotation.eulerAngles;
			// 念のため0のはずのｘｚ軸を初期化
			mapRotation.x = mapRotation.z = 0;
			// The angle is first normalized into 0 to 360 and then rounded, e.g. 268 degrees
			// becomes 270; anything from 315 up rounds to 360 itself.
			while (mapRotation.y >= 360.0f)
			{
				mapRotation.y -= 360.0f;
			}
			while (mapRotation.y < 0)
			{
				mapRotation.y += 360.0f;
			}
			mapRotation.y = 90.0f * Mathf.Round(mapRotation.y / 90.0f);
			transform.rotation = Quaternion.Euler(mapRotation);
		}

		private void RotateConnection()
		{

			mRot = (byte)Mathf.RoundToInt(transform.rotation.eulerAngles.y / 90);
			// A four-bit rotate right by mRot: mask 0b0011 with mRot 1 gives 0b0001 | 0b1000 =
			// 0b1001. With mRot 0 the left shift by 4 falls outside 0xf, so the mask stays as it
			// was.
			mConnection = (RailManager.MapChipConnection)(((byte)mConnection >> mRot | (byte)mConnection << (4 - mRot)) & 0xf);
			mReverse = (RailManager.MapChipConnection)(((byte)mReverse >> mRot | (byte)mReverse << (4 - mRot)) & 0xf);
		}

		protected RailManager.MapChipConnection ReverseRotateDirectionFlag(RailManager.MapChipConnection input)
		{
			// A rotate left by mRot, the inverse of RotateConnection: 0b1001 with mRot 1 gives
			// 0b0011 again.
			return (RailManager.MapChipConnection)(((byte)input << mRot | (byte)input >> (4 - mRot)) & 0xf);
		}


		void SendInfoToManager()
		{
			// railManagerにRailFlagテーブルの番地を伝える
			int x = Mathf.RoundToInt(transform.position.x / RailManager.MapChipSize);
			// Grid y is the negated z cell, e.g. z = -2 * MapChipSize gives y = 2.
			int y = -Mathf.RoundToInt(transform.position.z / RailManager.MapChipSize);

			// 情報をレールマネージャに教える
			RailManager.MapInfo dt;
			dt.Rail = this;
			dt.Connection = mConnection;
			// The manager is given None for Reverse; the rotated mReverse is available through
			// getReverse.
			dt.Reverse = RailManager.MapChipConnection.None;
			RailManager.Instance.setRailConnection(x, y, dt);
		}

		virtual public byte getPointID(RailManager.MapChipConnection enterPos, bool reverse)
		{
			return mPointID;
		}

		/// <summary>
		/// 入口にたったら、中に入る時の角度を返す
		/// </summary>
		/// <returns>進入角度</returns>
		/// <param name="enterPos">進入方向</param>
		protected Vector3 getForwardFromEnterPos(RailManager.MapChipConnection enterPos)
		{
			// Returns a unit vector on the XZ plane for the entry side; a combined or None flag
			// logs and returns zero.
			switch (enterPos)
			{
				case RailManager.MapChipConnection.Upward:
					return new Vector3(0, 0, -1);

				case RailManager.MapChipConnection.Downward:
					return new Vector3(0, 0, 1);

				case RailManager.MapChipConnection.Left:
					return new Vector3(1, 0, 0);

				case RailManager.MapChipConnection.Right:
					return new Vector3(-1, 0, 0);

				default:
					Debug.Log("Rail: Invalid direction");
					return new Vector3(0, 0, 0);

			}
		}

		protected Vector3 getRotationFromEnterPos(RailManager.MapChipConnection enterPos)
		{
			// Heading in degrees about y for a train entering from that side, e.g. Left gives 90;
			// a flag that is not a single direction logs and gives zero.
			switch (enterPos)
			{
				case RailManager.MapChipConnection.Upward:
					return new Vector3(0, 180, 0);

				case RailManager.MapChipConnection.Downward:
					return new Vector3(0, 0, 0);

				case RailManager.MapChipConnection.Left:
					return new Vector3(0, 90, 0);

				case RailManager.MapChipConnection.Right:
					return new Vector3(0, 270, 0);

				default:
					Debug.Log("Rail: Invalid direction");
					return new Vector3(0, 0, 0);

			}

		}

		protected Vector3 rotateToRailDirectionPos(Vector3 pos)
		{
			// Turns a local path offset by the tile's snapped rotation so the helper paths follow
			// the placed orientation.
			return transform.rotation * pos;
		}

		protected Vector3 rotateToRailDirectionRot(Vector3 rot)
		{
			return transform.rotation.eulerAngles + rot;
		}

		public RailManager.MapChipConnection getReverse()
		{
			return mReverse;
		}


		public float getThroughTime()
		{
			return mThroughTime;
		}

		void OnMouseDown()
		{

		}


		// 電車が入ったら移動した量とタイマーをもってこい、接続地点と位置をくれてやる
		public abstract void getTrainPosition(out Vector3 pos, out Vector3 rot, float timer, RailManager.MapChipConnection enterPos, byte pointID, bool reverce);

		/// <summary>
		/// 分岐器を切り替え
		/// </summary>
		public void changePointPublic()
		{
			// Dispatches to the virtual ChangePoint, which does nothing on plain rails.
			ChangePoint();
		}

		public virtual void Touthed()
		{
		}

		virtual protected void ChangePoint()
		{
		}

		public abstract void getNextRailDir(out int x, out int y, RailManager.MapChipConnection enterPos, byte pointID, bool reverce);

		protected void getTrainPositionStraight(out Vector3 pos, out Vector3 rot, float timer, RailManager.MapChipConnection enterPos, byte pointID, bool reverce)
		{
			// quotient runs from 0 to 1 across mThroughTime, so local z goes from -0.4 to 0.4;
			// e.g. timer 1.5 with the default 3.0 gives 0.5, the tile centre. The heading depends
			// only on the entry side, not on the tile rotation.
			float quotient = timer / mThroughTime;
			Vector3 posRelative = new Vector3(0f, 0, quotient * 0.8f - 0.4f);
			posRelative = rotateToRailDirectionPos(posRelative);

			pos = posRelative + transform.position;

			Vector3 rotRelative = getRotationFromEnterPos(enterPos);
			rot = rotRelative;
		}

		protected void getTrainPositionRightCurve(out Vector3 pos, out Vector3 rot, float timer, RailManager.MapChipConnection enterPos, byte pointID, bool reverce)
		{
			// The path is a quarter circle of radius 0.4 centred at local (0.4, -0.4): quotient 0
			// gives (0, -0.4) and quotient 1 gives (0.4, 0).
			float quotient = timer / mThroughTime;
			Vector3 posRelative = new Vector3(
				0.4f * (1 - Mathf.Cos(Mathf.PI / 2 * quotient)),
				0,
				0.4f * (-1 + Mathf.Sin(Mathf.PI / 2 * quotient)));

			posRelative = rotateToRailDirectionPos(posRelative);

			pos = posRelative + transform.position;

			Vector3 rotRelative = getRotationFromEnterPos(enterPos);
			// An entry side matching mReverse starts the heading 90 degrees lower and closes to
			// the base heading at quotient 1; any other entry starts at the base heading and ends
			// 90 degrees higher.
			if ((enterPos & mReverse) != 0)
			{
				rotRelative.y -= 90 * (1 - quotient);
			}
			else
			{
				rotRelative.y += 90 * quotient;

			}
			rot = rotRelative;

		}

		protected void getTrainPositionLeftCurve(out Vector3 pos, out Vector3 rot, float timer, RailManager.MapChipConnection enterPos, byte pointID, bool reverce)
		{
			float quotient = timer / mThroughTime;
			// Mirror of the right curve across local x, ending at (-0.4, 0), with the heading
			// turning the opposite way.
			Vector3 posRelative = new Vector3(
				-0.4f * (1 - Mathf.Cos(Mathf.PI / 2 * quotient)),
				0,
				0.4f * (-1 + Mathf.Sin(Mathf.PI / 2 * quotient)));
			posRelative = rotateToRailDirectionPos(posRelative);

			pos = posRelative + transform.position;

			Vector3 rotRelative = getRotationFromEnterPos(enterPos);
			if ((enterPos & mReverse) != 0)
			{
				rotRelative.y += 90 * (1 - quotient);
			}
			else
			{
				rotRelative.y -= 90 * quotient;

			}
			rot = rotRelative;

		}

		protected void getNextRailDirStraight(out int x, out int y, RailManager.MapChipConnection enterPos, byte pointID, bool reverce)
		{
			// The grid step depends only on the entry side, e.g. Upward gives (0, 1); reverce is
			// not used.
			switch (enterPos)
			{
				case RailManager.MapChipConnection.Upward:
					x = 0;
					y = 1;
					break;

				case RailManager.MapChipConnection.Downward:
					x = 0;
					y = -1;
					break;

				case RailManager.MapChipConnection.Left:
					x = 1;
					y = 0;
					break;

				case RailManager.MapChipConnection.Right:
					x = -1;
					y = 0;
					break;

				default:
					Debug.Log("StraightRail: Invalid Direction");
					x = 0;
					y = 0;
					break;

			}
		}

		protected void getNextRailDirRightCurve(out int x, out int y, RailManager.MapChipConnection enterPos, byte pointID, bool reverce)
		{
			switch (enterPos)
			{
				case RailManager.MapChipConnection.Upward:
					x = -1;
					y = 0;
					break;

				case RailManager.MapChipConnection.Downward:
					x = 1;
					y = 0;
					break;

				case RailManager.MapChipConnection.Left:
					x = 0;
					y = 1;
					break;

				case RailManager.MapChipConnection.Right:
					x = 0;
					y = -1;
					break;

				default:
					Debug.Log("StraightRail: Invalid Direction");
					x = 0;
					y = 0;
					break;

			}
			// Reverse travel runs the curve the other way, so the step is negated, e.g. Upward
			// gives (-1, 0) forward and (1, 0) in reverse.
			if (reverce) { x = -x; y = -y; }

		}

		protected void getNextRailDirLeftCurve(out int x, out int y, RailManager.MapChipConnection enterPos, byte pointID, bool reverce)
		{
			switch (enterPos)
			{
				case RailManager.MapChipConnection.Upward:
					x = 1;
					y = 0;
					break;

				case RailManager.MapChipConnection.Downward:
					x = -1;
					y = 0;
					break;

				case RailManager.MapChipConnection.Left:
					x = 0;
					y = -1;
					break;

				case RailManager.MapChipConnection.Right:
					x = 0;
					y = 1;
					break;

				default:
					Debug.Log("StraightRail: Invalid Direction");
					x = 0;
					y = 0;
					break;

			}
			// Negated for reverse travel as in the right curve, e.g. Left gives (0, -1) forward
			// and (0, 1) in reverse.
			if (reverce) { x = -x; y = -y; }

		}


	}
}
