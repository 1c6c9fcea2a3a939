using UnityEngine;
using strange.extensions.signal.impl;

namespace TabTale.Zenmenia
{
	public class RequestAssetMaterialSignal : Signal<TallenorAssetData>
	{
		
	}

	/// <summary>
	/// Carries the same TallenorAssetData back with targetMats filled.
	/// </summary>
	public class ResultAssetMaterialSignal : Signal<TallenorAssetData>
	{
		
	}
}
