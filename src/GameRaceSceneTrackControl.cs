/*
 * Builds two alternative sets of barrier rows along the race track when the view registers, then
 * later shows one set based on difficulty. OnRegister takes the track length from the z distance
 * between the start and end markers. It then fills a normal group with rows every 14 units and a
 * hard group with rows every 16, each with one or sometimes two rocket rows. Both groups end
 * hidden, and setBarrieModels reveals one, so it must run after OnRegister.
 */
using System;
using System.Collections.Generic;
using TabTale;
using TabTale.Zenmenia;
using UnityEngine;
using Random = UnityEngine.Random;

public class GameRaceSceneTrackControl : GameView
{
	private const float GenerBarrierInterval = 14f;

	private const float HardGenerBarrierInterval = 16f;

	private GameObject mStartPoint;

	private GameObject mEndPoint;

	/// <summary>
	/// Absolute z distance between the start and end markers, set in OnRegister; both generators
	/// derive their row counts from it.
	/// </summary>
	public float mTrackLength;

	private Vector3 startpos;

	private Vector3 endpos;

	[SerializeField]
	private List<GameRaceTrackBarrierCollierControl> barrieModels;

	[SerializeField]
	private List<GameRaceTrackBarrierCollierControl> hardBarrieModels;

	[SerializeField]
	private List<GameRaceTrackBarrierCollierControl> specialRocketBarrieModels;

	[SerializeField]
	private List<GameRaceTrackBarrierCollierControl> specialMagnetBarrieModels;

	[SerializeField]
	private GameRaceTrackBarrierCollierControl guideGameobjectPrefabs;

	private GameObject barrierground;

	private GameObject hardbarrierground;

	[Inject]
	public GameData gameData { get; set; }

	public Vector3 StartPos
	{
		get
		{
			return this.startpos;
		}
	}

	public Vector3 EndPos
	{
		get
		{
			return this.endpos;
		}
	}

	[Inject]
	public GameData mData { get; set; }

	protected override void OnRegister()
	{
		base.OnRegister();
		// The markers are found by scene object name, and the track length and every row count
		// depend on them.
		this.mStartPoint = GameObject.Find("race_waystart_001");
		this.mEndPoint = GameObject.Find("race_wayfinal_001");
		this.startpos = this.mStartPoint.transform.position;
		this.endpos = this.mEndPoint.transform.position;
		// Only the z axis is measured; any x or y offset between the markers is ignored.
		this.mTrackLength = Mathf.Abs(this.endpos.z - this.startpos.z);
		// Both groups are generated whatever difficulty is chosen later, so materials from both
		// end up in needChangeWithTimeList.
		this.GenerBarriers();
		this.GenerHardBarriers();
		this.addMaterialTrack();
	}

	private void addMaterialTrack()
	{
		Renderer[] componentsInChildren = base.gameObject.GetComponentsInChildren<Renderer>();
		for (int i = 0; i < componentsInChildren.Length; i++)
		{
			for (int j = 0; j < componentsInChildren[i].materials.Length; j++)
			{
			}
		}
	}

	protected void GenerBarriers()
	{
		this.barrierground = new GameObject("BarriersGround");
		this.barrierground.transform.SetParent(base.transform.parent);
		// Example: a track length of 100 gives ceil(7.14) - 1 = 7 rows at local z 5, 19, … 89,
		// with rocket rows drawn from 1..4.
		int rowCount = Mathf.CeilToInt(this.mTrackLength / GenerBarrierInterval) - 1;
		// The upper bound is exclusive, so rocket rows fall in 1..rowCount-3; row 0 is never a rocket.
		int rocketRow = Random.Range(1, rowCount - 2);
		int secondRocketRow = -1;
		// About a 25% chance of a second rocket row, redrawn until it differs from the first; with
		// rowCount of 4 or less the range holds one value, so there is no second rocket.
		if (rowCount > 4 && Random.Range(0, 100) < 25)
		{
			secondRocketRow = Random.Range(1, rowCount - 2);
			while (secondRocketRow == rocketRow)
			{
				secondRocketRow = Random.Range(1, rowCount - 2);
			}
		}
		// This check comes after the random draws; on this early return the empty group is never
		// hidden and stays active.
		if (this.barrieModels == null || this.barrieModels.Count <= 0)
		{
			return;
		}
		for (int i = 0; i < rowCount; i++)
		{
			GameObject barrier;
			// When needGuide is set, row 0 is the guide prefab instead of a regular barrier, which
			// is why rocket rows start at 1.
			if (i == 0 && this.mData.needGuide)
			{
				barrier = CCTool.AddChild(this.barrierground, this.guideGameobjectPrefabs.gameObject);
				barrier.transform.localPosition = new Vector3(0f, 0f, 5f);
				this.mData.needChangeWithTimeList.AddRange(barrier.GetComponent<GameRaceTrackBarrierCollierControl>().ChildrenMaterials());
			}
			else
			{
				if (i == rocketRow || i == secondRocketRow)
				{
					int index = Random.Range(0, this.specialRocketBarrieModels.Count);
					barrier = CCTool.AddChild(this.barrierground, this.specialRocketBarrieModels[index].gameObject);
				}
				else
				{
					int index = Random.Range(0, this.barrieModels.Count);
					barrier = CCTool.AddChild(this.barrierground, this.barrieModels[index].gameObject);
				}
				// Rows begin 5 units into the group's local space and then step by the interval.
				barrier.transform.localPosition = new Vector3(0f, 0f, i * GenerBarrierInterval + 5f);
				this.mData.needChangeWithTimeList.AddRange(barrier.GetComponent<GameRaceTrackBarrierCollierControl>().ChildrenMaterials());
			}
		}
		// Hidden until setBarrieModels selects this group.
		this.barrierground.SetActive(false);
	}

	protected void GenerHardBarriers()
	{
		this.hardbarrierground = new GameObject("HardBarriersGround");
		this.hardbarrierground.transform.SetParent(base.transform.parent);
		// Example: a length of 100 gives ceil(6.25) - 1 = 6 rows at local z 5, 21, … 85, with
		// rocket rows drawn from 1..3.
		int rowCount = Mathf.CeilToInt(this.mTrackLength / HardGenerBarrierInterval) - 1;
		int rocketRow = Random.Range(1, rowCount - 2);
		int secondRocketRow = -1;
		if (rowCount > 4 && Random.Range(0, 100) < 25)
		{
			secondRocketRow = Random.Range(1, rowCount - 2);
			while (secondRocketRow == rocketRow)
			{
				secondRocketRow = Random.Range(1, rowCount - 2);
			}
		}
		if (this.hardBarrieModels == null || this.hardBarrieModels.Count <= 0)
		{
			return;
		}
		for (int i = 0; i < rowCount; i++)
		{
			GameObject barrier;
			if (i == 0 && this.mData.needGuide)
			{
				barrier = CCTool.AddChild(this.hardbarrierground, this.guideGameobjectPrefabs.gameObject);
				barrier.transform.localPosition = new Vector3(0f, 0f, 5f);
				this.mData.needChangeWithTimeList.AddRange(barrier.GetComponent<GameRaceTrackBarrierCollierControl>().ChildrenMaterials());
			}
			else
			{
				if (i == rocketRow || i == secondRocketRow)
				{
					// Hard rows draw their rockets from the same prefab list as normal rows.
					int index = Random.Range(0, this.specialRocketBarrieModels.Count);
					barrier = CCTool.AddChild(this.hardbarrierground, this.specialRocketBarrieModels[index].gameObject);
				}
				else
				{
					int index = Random.Range(0, this.hardBarrieModels.Count);
					barrier = CCTool.AddChild(this.hardbarrierground, this.hardBarrieModels[index].gameObject);
				}
				barrier.transform.localPosition = new Vector3(0f, 0f, i * HardGenerBarrierInterval + 5f);
				this.mData.needChangeWithTimeList.AddRange(barrier.GetComponent<GameRaceTrackBarrierCollierControl>().ChildrenMaterials());
			}
		}
		this.hardbarrierground.SetActive(false);
	}

	/// <summary>
	/// Any value other than Hard selects the normal group. Nothing is hidden here, so calls with
	/// different values leave both groups visible.
	/// </summary>
	public void setBarrieModels(RaceDifficulty pRaceDifficulty)
	{
		if (pRaceDifficulty == RaceDifficulty.Hard)
		{
			this.hardbarrierground.SetActive(true);
		}
		else
		{
			this.barrierground.SetActive(true);
		}
	}
}
