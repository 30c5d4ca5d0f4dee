/*
 * Implements a three-way switch rail open on every side, whose point selects straight (ID 0), left
 * curve (ID 1) or right curve (ID 2). init turns the default direction into a point ID and builds
 * the arrow. ChangePoint cycles the IDs and rebuilds the arrow through createArrow unless Locked.
 * Route and next-rail queries take the ID as a parameter, while trains in reverse are routed by
 * the side they entered from. getPointID reports IDs with the same mapping.
 */
using UnityEngine;

namespace velrera
{
public 		class ThreePointRail: PointRail
{
	/// <summary>
	/// Upward, Left or Right; any other value keeps the point's existing ID.
	/// </summary>
	[SerializeField]
	RailManager.MapChipConnection DefaultPointState = RailManager.MapChipConnection.Upward;	// ポイントの初期設定
	
	// Use this for initialization
	void Start ()
	{
		init();
	}

	public override void init()
	{
		if( mInisialized ) return;

		AdjustPosition();

		mConnection = RailManager.MapChipConnection.All;
		mReverse = RailManager.MapChipConnection.Upward | RailManager.MapChipConnection.Right 
					| RailManager.MapChipConnection.Left;

		// Left picks 1 and Right picks 2; Upward leaves the ID unchanged.
		if( DefaultPointState == RailManager.MapChipConnection.Left )
		{
			mPointID = 1;
		}

		if( DefaultPointState == RailManager.MapChipConnection.Right )
		{
			mPointID = 2;
		}

		createArrow();

		base.init();
	}
	
	public override void getTrainPosition( out Vector3 pos,out Vector3 rot,
										   float timer,RailManager.MapChipConnection enterPos,
										   byte pointID,bool reverce)
	{
		if( reverce )
		{
			// The side is checked against Upward, then Left; anything else takes the right curve.
			if( ReverseRotateDirectionFlag( enterPos ) == RailManager.MapChipConnection.Upward )
			{
				getTrainPositionStraight( out pos, out rot, timer, enterPos, pointID, reverce );
			}
			else if( ReverseRotateDirectionFlag( enterPos ) == RailManager.MapChipConnection.Left )
			{
				getTrainPositionLeftCurve( out pos ,out rot , timer, enterPos, pointID ,reverce);
			}
			else
			{
				getTrainPositionRightCurve( out pos ,out rot , timer, enterPos, pointID ,reverce);
			}
		}
		else
		{
			if( pointID == 0 )
			{
				getTrainPositionStraight( out pos ,out rot , timer, enterPos, pointID ,reverce);
			}
			else if( pointID == 1 )
			{
				getTrainPositionLeftCurve( out pos ,out rot , timer, enterPos, pointID ,reverce);
			}
			else
			{
				// Any ID above 1 takes the right curve.
				getTrainPositionRightCurve( out pos ,out rot , timer, enterPos, pointID ,reverce);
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
			else if( ReverseRotateDirectionFlag( enterPos ) == RailManager.MapChipConnection.Left )
			{
				getNextRailDirLeftCurve(out x , out y , enterPos, pointID ,reverce);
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
				getNextRailDirStraight(out x , out y , enterPos, pointID ,reverce);
			}
			else if( pointID == 1 )
			{
				getNextRailDirLeftCurve(out x , out y , enterPos, pointID ,reverce);
			}
			else
			{
				getNextRailDirRightCurve(out x , out y , enterPos, pointID ,reverce);
			}
		}
	}

	protected override void ChangePoint()
	{
		if( !Locked )
		{
			// ポイント切替音
			Sound.SE.PlayByOrder(changeRailSoundName,transform.position,-1);
			mPointID ++;
			// Cycles 0, 1, 2, then back to 0.
			mPointID = mPointID > 2 ? (byte)0 : mPointID;
			createArrow();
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
			else if( ReverseRotateDirectionFlag( enterPos ) == RailManager.MapChipConnection.Left )
			{
				return 1;
			}
			else
			{
				return 2;
			}
		}
		else
		{
			return mPointID;
		}
	}
	
	private void createArrow()
	{
		// Null on the first call from init; later calls replace the old arrow.
		if( mArrow != null ) Destroy( mArrow );
		
		GameObject arrowModel;
		// The arrow prefab matches the route: S for straight, L for left, R for right.
		if ( mPointID == 0 )
		{
			arrowModel = Resources.Load("velrera/Prefabs/ArrowS") as GameObject;
		}
		else if( mPointID == 1 )
		{
			arrowModel = Resources.Load("velrera/Prefabs/ArrowL") as GameObject;
		}
		else
		{
			arrowModel = Resources.Load("velrera/Prefabs/ArrowR") as GameObject;
		}
		mArrow = GameObject.Instantiate(arrowModel, transform.position + ArrowPos, 
										transform.rotation) as GameObject;
		mArrow.transform.parent = transform;
	}

}
}
