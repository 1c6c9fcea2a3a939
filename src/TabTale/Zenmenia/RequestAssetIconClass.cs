using UnityEngine;
using strange.extensions.signal.impl;

namespace TabTale.Zenmenia
{
	public class RequestAssetIconSignal : Signal <TallenorAssetData>
	{
		
	}

	/// <summary>
	/// Carries the same TallenorAssetData back with targetIcons filled.
	/// </summary>
	public class ResultAssetIconSignal : Signal<TallenorAssetData>
	{

	}
}
