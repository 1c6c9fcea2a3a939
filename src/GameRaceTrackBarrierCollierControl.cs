/*
 * Gives every mesh under this object a convex trigger MeshCollider at Start, and places the
 * objects in mLineObjs across three lanes in random order.
 */
using UnityEngine;

using System.Collections.Generic;
using UnityEngine.UI;

public class GameRaceTrackBarrierCollierControl : MonoBehaviour {

    public ModelType modeltype;

    public GameObject[] mLineObjs;

	// Use this for initialization
	void Start () 
    {
        AddColliderForAllChildren(this.transform);
	}
	
    public List<Material>  ChildrenMaterials()
    {
        List<Material> materials = new List<Material>();
        Renderer[] renders =this.transform.GetComponentsInChildren<Renderer>();
        foreach(Renderer render in renders)
        {
            for (int i= 0; i < render.materials.Length; i++ )
            {

            }
            materials.Add(render.material);
        }
        return materials;
    }

    private void AddColliderForAllChildren(Transform parent)
    {
        if (parent.childCount > 0)
        {
            for (int i = 0; i < parent.childCount; i++)
            {
                Transform child = parent.GetChild(i);
                MeshRenderer meshRenderer = child.GetComponent<MeshRenderer>();

                if (meshRenderer != null)
                {
                    MeshCollider mc = child.gameObject.GetComponent<MeshCollider>();

                    // Reuses an existing collider and adds one only when missing.
                    if (mc == null)
                    {
                        mc = child.gameObject.AddComponent<MeshCollider>();
                    }

                    mc.convex = true;
                    mc.isTrigger = true;
                }

                AddColliderForAllChildren(child);
            }
        }

        // Swaps each slot with a random one at or after it, since Random.Range's int upper bound
        // is exclusive, giving an even shuffle of -1, 0 and 1; lanes then sit 0.6 units apart.
        // This runs at the end of every recursive call and the outermost call finishes last, so
        // its shuffle is the one left. mLineObjs may hold at most three objects.
        int []lanes=new int[]{-1,0,1};

        for(int i = 0; i < lanes.Length; i ++)
        {
            int  randomInt = Random.Range(i,lanes.Length);
            int temp = lanes[i];
            lanes[i]=lanes[randomInt];
            lanes[randomInt]= temp;
        }

        for (int i = 0; i < mLineObjs.Length; i++)
        {
            mLineObjs[i].transform.localPosition = new Vector3(lanes[i] * 0.6f, 0.0f, 0.0f);
        }
    }
}
