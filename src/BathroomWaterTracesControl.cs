/*
 * Puts one shared procedural material into the first material slot of a character's head and body,
 * and drives its "shuiji" and "zangji" floats. init must run before any getter or setter, since it
 * fetches the procedural material and sets "baby" from gameData.curRole. reset swaps the material
 * arrays saved in init back onto the renderers.
 */
using UnityEngine;

using TabTale;

public class BathroomWaterTracesControl : GameView
{
	
		public GameObject	mWaterTracesMat;
		
		private Material[]	mHeadMats;
		private Material[]	mBodyMats;
		
		private SkinnedMeshRenderer mHeadMeshRenderer;
		private SkinnedMeshRenderer	mBodyMeshRenderer;
		
		private Material[]	mOldHeadMats;
		private Material[]	mOldBodyMats;
		
		private Material[]  mCPHeadMats;
		
		private ProceduralMaterial mWaterTracesProceduralMat;

	[Inject]
	public TabTale.Zenmenia.GameData gameData { get; set; }
		
		public void init(GameObject pHead, GameObject pBody)
		{
			mHeadMeshRenderer	= pHead.GetComponent<SkinnedMeshRenderer>();
			mBodyMeshRenderer 	= pBody.GetComponent<SkinnedMeshRenderer>();
			
			// Each read of materials returns a separate array, so this copy and mOldHeadMats are
			// kept apart.
			mCPHeadMats		= mHeadMeshRenderer.materials;
			
			mOldHeadMats 	= mHeadMeshRenderer.materials;
			mOldBodyMats 	= mBodyMeshRenderer.materials;
			
			mHeadMats			= new Material[mOldHeadMats.Length];
			
			// The shared material, not a copy, goes into slot 0 of both head and body, so one
			// change shows on both; an empty materials array would throw here.
			mHeadMats[0] =mWaterTracesMat.GetComponent<Renderer>().sharedMaterial;
			
			for(int i=1; i< mHeadMats.Length; i++)
			{
				mHeadMats[i] = mOldHeadMats[i];
			}
			
			mHeadMeshRenderer.materials = mHeadMats;	
			
			mBodyMats 				= new Material[mOldBodyMats.Length];
			
			mBodyMats[0]=mWaterTracesMat.GetComponent<Renderer>().sharedMaterial;
			
			for(int i=1; i< mBodyMats.Length; i++)
			{
				mBodyMats[i] = mOldBodyMats[i];
			}
			
			mBodyMeshRenderer.materials = mBodyMats;	
			
			mWaterTracesProceduralMat = mWaterTracesMat.GetComponent<Renderer>().sharedMaterial as ProceduralMaterial;
		// curRole is cast to float.
		mWaterTracesProceduralMat.SetProceduralFloat("baby",(float)gameData.curRole);
		}
		
		public void setWaterAlpha(float pAlpha)
		{
			// Clamped to 0..1, so 1.3 becomes 1.0 and -0.2 becomes 0.
			if(pAlpha > 1.0f)
				pAlpha = 1.0f;
			if(pAlpha < 0.0f)
				pAlpha = 0.0f;
			
			mWaterTracesProceduralMat.SetProceduralFloat("shuiji", pAlpha);
			// Regenerates the textures synchronously, so the new value shows at once.
			mWaterTracesProceduralMat.RebuildTexturesImmediately();
		}
		
		public float getWaterAlpha()
		{
			return mWaterTracesProceduralMat.GetProceduralFloat("shuiji");
		}
		
		public void setTracesAlpha(float pAlpha)
		{
			if(pAlpha > 1.0f)
				pAlpha = 1.0f;
			if(pAlpha < 0.0f)
				pAlpha = 0.0f;
			
			mWaterTracesProceduralMat.SetProceduralFloat("zangji", pAlpha);
			mWaterTracesProceduralMat.RebuildTexturesImmediately();
		}
		
		public float getTracesAlpha()
		{
			return mWaterTracesProceduralMat.GetProceduralFloat("zangji");
		}
		
		public void reset()
		{
			// The null checks let reset run before init without throwing.
			if(mHeadMeshRenderer != null)
			{
				mHeadMeshRenderer.materials = mCPHeadMats;		
			}
			
			if(mBodyMeshRenderer != null)
			{
				mBodyMeshRenderer.materials = mOldBodyMats;	
			}
		}
}
