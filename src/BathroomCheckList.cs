/*
 * Shows the bathroom checklist as a masked modal when pressed, with a tick on each of five tasks
 * whose done badge is showing in the scene. A press registers the modal, locates the "AllOK"
 * container and calls getIma. getIma reads the scale of the "Image_Done" child under five named
 * task images and mirrors each one onto the matching OK1–OK5 mark. sorce ticks a single mark by
 * number and works only after a press has stored the container.
 */
using TabTale;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
 
public class BathroomCheckList : TallenorUIDragView
{
    /// <summary>
    /// Set only in OnPointerDown, so sorce and getIma both depend on a press having happened first.
    /// </summary>
    private GameObject list;
    /// <summary>
    /// Each flag keeps its last value between presses, because getIma writes it only when the badge
    /// scale is exactly zero or exactly one.
    /// </summary>
    private bool ok1;
    private bool ok2;
    private bool ok3;
    private bool ok4;
    private bool ok5;
 
    protected override void OnRegister()
    {
        base.OnRegister();
    }
 
    protected override void OnUnRegister()
    {
        base.OnUnRegister();
    }
 
	public override void OnPointerDown(PointerEventData eventData) 
    {
        base.OnPointerDown(eventData);
        modalityManager.Add(new AppModalHandle("Bathroom_Checklist", IModalMaskType.Masked), true, false);
        list = GameObject.Find("AllOK");
        getIma();
	}
    public override void OnPointerUp(PointerEventData eventData)
    {
        base.OnPointerUp(eventData);
    }
    /// <summary>
    /// Only 1 to 5 activate a mark (for example, 3 shows "OK3"); any other number falls through and
    /// changes nothing.
    /// </summary>
    public void sorce(int num)
    { 
        switch(num)
        {
        	case 1:
            	list.transform.FindChild("OK1").gameObject.SetActive(true);
            	break;
            case 2:
            	list.transform.FindChild("OK2").gameObject.SetActive(true);
            	break;
            case 3:
            	list.transform.FindChild("OK3").gameObject.SetActive(true);
            	break;
            case 4:
            	list.transform.FindChild("OK4").gameObject.SetActive(true);
            	break;
            case 5:
            	list.transform.FindChild("OK5").gameObject.SetActive(true);
            	break;
         }
    }
    public void getIma()
    {
        // A badge caught mid-tween, such as at scale 0.5, matches neither branch, so the previous
        // flag is kept.
        if(GameObject.Find("Image_Sponge").transform.FindChild("Image_Done").localScale == Vector3.zero)
        {
        	ok1  =false;
        }
        else if(GameObject.Find("Image_Sponge").transform.FindChild("Image_Done").localScale == Vector3.one)
        {
        	ok1  =true;
        }
        
        if(GameObject.Find("Image_BashBottles").transform.FindChild("Image_Done").localScale == Vector3.zero)
        {
        	ok2  =false;
        }
        else if(GameObject.Find("Image_BashBottles").transform.FindChild("Image_Done").localScale == Vector3.one)
        {
        	ok2  =true;
        }
        
        if(GameObject.Find("Image_ShowerHeads").transform.FindChild("Image_Done").localScale == Vector3.zero)
        {
        	ok3  =false;
        }
        else if (GameObject.Find("Image_ShowerHeads").transform.FindChild("Image_Done").localScale == Vector3.one)
        {
        	ok3  =true;
        }
        
        if(GameObject.Find("Image_DivingEquipment").transform.FindChild("Image_Done").localScale == Vector3.zero)
        {
        	ok4  =false;
        }
        else if(GameObject.Find("Image_DivingEquipment").transform.FindChild("Image_Done").localScale == Vector3.one)
        {
        	ok4  =true;
        }

        if(GameObject.Find("Image_Duck").transform.FindChild("Image_Done").localScale == Vector3.zero)
        {
        	ok5  =false;
        }
        else if(GameObject.Find("Image_Duck").transform.FindChild("Image_Done").localScale == Vector3.one)
        {
        	ok5  =true;
        }

        // Each mark is set explicitly, so one that was ticked earlier is hidden again if its badge
        // now reads zero.
        list.transform.FindChild("OK1") .gameObject.SetActive(ok1);
        list.transform.FindChild("OK2") .gameObject.SetActive(ok2);
        list.transform.FindChild("OK3") .gameObject.SetActive(ok3);
        list.transform.FindChild("OK4") .gameObject.SetActive(ok4);
        list.transform.FindChild("OK5") .gameObject.SetActive(ok5);
     }
}
