/*
 * Subclasses DailyRewardsCore with TimedRewards; Start and Update are empty.
 */
using UnityEngine;
using LanleRex;

public class CasesTimer : DailyRewardsCore<TimedRewards>
{
	void Start ()
	{
		
	}

	void Update ()
	{
		
	}
}
