/*
 * Fades a face scoop in steps as it is scraped and reports when it is gone. OnEnable restores full
 * white. Each changeAlpha lowers alpha by 50 down to zero, and a call made at zero sets the
 * ParkData flag for index 1, 2 or 3; other indexes set nothing.
 */
using UnityEngine;

public class ParkIceOnFaceControl : MonoBehaviour
{
    public int index;
    public BoxCollider bc;

    private Color32 baseC = Color.white;

    void OnEnable(){
        baseC.a = 255;
        bc.GetComponent<MeshRenderer>().material.color = baseC;

    }
    public void changeAlpha(){
        if (baseC.a <= 0){
            switch(index){
                case 1:
                    ParkData.Instance.ice1OnFaceDisappear = true;
                    break;
                case 2:
                    ParkData.Instance.ice2OnFaceDisappear = true;
                    break;
                case 3:
                    ParkData.Instance.ice3OnFaceDisappear = true;
                    break;
            }
        }
        else{
            // For example, 255 drops to 205, 155, 105, 55 and 5, then clamps to 0, so the flag is
            // set on the seventh hit.
            if (baseC.a - 50 < 0)
            {
                baseC.a = 0;
            }
            else
            {
                baseC.a = (byte)(baseC.a - 50);
            }
            bc.GetComponent<MeshRenderer>().material.color = baseC;

        }
    }
}
