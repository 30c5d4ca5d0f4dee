/*
 * Implements a switch rail joined up, down and right, whose point picks the straight track (ID 0)
 * or a right curve (ID 1). init sets the connections, applies the default point and attaches an
 * arrow model for the current route. ChangePoint flips the point and swaps the arrow unless the
 * rail is Locked. The route methods take the point ID as a parameter. A train in reverse is routed
 * by the side it entered from rather than by the point, and getPointID reports IDs the same way.
 */
using UnityEngine;

namespace velrera
{
public 		class RightPointRail : PointRail
{
	/// <summary>
	/// true starts the point on the right curve.
	/// </summary>
	[SerializeField]
	bool	DefaultPointState = false;	// ポイントの初期設定

	// Use this for initialization
	void Start ()
	{
		init();
	}

	public override void init()
	{
		// Returns at once if already initialized, so Start and an earlier explicit call do not
		// both run it.
		if( mInisialized ) return;

		AdjustPosition();

		mConnection = RailManager.MapChipConnection.Upward | RailManager.MapChipConnection.Downward | RailManager.MapChipConnection.Right;
		mReverse = RailManager.MapChipConnection.Upward | RailManager.MapChipConnection.Right;

		if( DefaultPointState )
		{
			mPointID = 1;
		}

		GameObject arrowModel;
		if ( mPointID == 0 )
		{
			arrowModel = Resources.Load("velrera/Prefabs/ArrowS") as GameObject;
		}
		else
		{
			arrowModel = Resources.Load("velrera/Prefabs/ArrowR") as GameObject;
		}
		// The arrow sits ArrowPos from the rail and is parented to it so it moves with the rail.
		mArrow = GameObject.Instantiate(arrowModel, transform.position + ArrowPos, 
										transform.rotation) as GameObject;
		mArrow.transform.parent = transform;

		base.init();
	}
	
	public override void getTrainPosition(out Vector3 pos ,out Vector3 rot , float timer,
											RailManager.MapChipConnection enterPos,
										  		byte pointID,bool reverce)
	{
		if( reverce )
		{
			// In reverse the train follows the branch it came from: the Upward side means
			// straight, any other side the right curve.
			if( ReverseRotateDirectionFlag( enterPos ) == RailManager.MapChipConnection.Upward )
			{
				getTrainPositionStraight(out pos ,out rot , timer, enterPos, pointID ,reverce);
			}
			else
			{
				getTrainPositionRightCurve(out pos ,out rot , timer, enterPos, pointID ,reverce);
			}
		}
		else
		{
			if( pointID == 0 )
			{
				getTrainPositionStraight(out pos ,out rot , timer, enterPos, pointID ,reverce);
			}
			else
			{
				getTrainPositionRightCurve(out pos ,out rot , timer, enterPos, pointID ,reverce);
			}
		}
	}
	
	public override void	getNextRailDir( out int x , out int y,
											RailManager.MapChipConnection enterPos,
											byte pointID,bool reverce)
	{
		if( reverce )
		{
			if( ReverseRotateDirectionFlag( enterPos ) == RailManager.MapChipConnection.Upward )
			{
				getNextRailDirStraight(out x , out y , enterPos, pointID ,reverce);
			}
			else
			{
				getNextRailDirRightCurve(out x , out y , enterPos, pointID ,reverce);
			}
		}
		else
		{
			if( pointID == 0 )
			{
				getNextRailDirStraight( out x , out y , enterPos, pointID ,reverce);
			}
			else
			{
				getNextRailDirRightCurve( out x , out y , enterPos, pointID ,reverce);
			}
		}
	}

	protected override void ChangePoint()
	{
		if( !Locked )
		{
			// ポイント切替音
			Sound.SE.PlayByOrder(changeRailSoundName,transform.position,-1);
			// Toggles between 0 and 1.
			mPointID = mPointID > 0 ? (byte)0 : (byte)1;
			// The old arrow is removed before the new one is made, so only one arrow stays on the
			// rail.
			Destroy( mArrow );
			GameObject obj;
			if ( mPointID == 0 )
			{
				obj = Resources.Load("velrera/Prefabs/ArrowS") as GameObject;
			}
			else
			{
				obj = Resources.Load("velrera/Prefabs/ArrowR") as GameObject;
			}
			mArrow = GameObject.Instantiate(obj, transform.position + ArrowPos, 
											transform.rotation) as GameObject;
			mArrow.transform.parent = transform;
		}
	}

	public override byte getPointID(RailManager.MapChipConnection enterPos,bool reverse)
	{
		if( reverse )
		{
			if( ReverseRotateDirectionFlag( enterPos ) == RailManager.MapChipConnection.Upward )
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
			// Forward travel uses the current point setting.
			return mPointID;
		}
	}
}
}
