/*
 * Implements the plain straight rail, joined upward and downward. It initializes once and routes a
 * train along the straight path whatever the point ID or direction.
 */
using UnityEngine;

namespace velrera
{
public 		class StraightRail : Rail
{
	void Start ()
	{
		init();
	}

	public override void init()
	{
		if( mInisialized ) return;

		mConnection = RailManager.MapChipConnection.Upward | RailManager.MapChipConnection.Downward;
		mReverse = RailManager.MapChipConnection.Upward;

		base.init();
	}

	public override void getTrainPosition( out Vector3 pos,out Vector3 rot,
										   float timer,RailManager.MapChipConnection enterPos,
										   byte pointID,bool reverce)
	{
		getTrainPositionStraight( out pos, out rot, timer, enterPos, pointID, reverce );
		return;
	}

	public override void	getNextRailDir(	out int x , out int y,
										 	RailManager.MapChipConnection enterPos,
											byte pointID,bool reverce)
	{
		getNextRailDirStraight( out x , out y , enterPos, pointID , reverce );
		return;
	}

}
}
