/*
 * Runs the diving-equipment drag that wipes the bathroom water traces. A press enlarges the item
 * and marks it finished if the water alpha is already zero. Dragging moves the item and, once the
 * shower heads report finished, probes the colliders under m_TriggerPoint for m_ItemID. The first
 * hit in a press draws an accept or refuse result from a shuffled pool. A refusal releases the
 * item and plays the refuse animation. An accept lowers the water alpha on each drag event, with a
 * looping wipe sound, until the alpha falls below 0.1. The alpha is then zeroed and the finished
 * effect and smile play.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;

namespace TabTale.Zenmenia
{
	public class BathroomDivingEquipmentView : TallenorUIDragView
	{
		public Transform m_TriggerPoint;
        public GameItemID m_ItemID;
        private BathroomWaterTracesControl m_WaterTracesCtrl;
        private BathroomShowerHeadsView m_ShowerHeadsView;
        private Vector3 startPos;
		
		private SPAAnimationData mAnimData = new SPAAnimationData();
		private Animator aniC;
		/// <summary>
		/// Cleared on each release, so the looping wipe sound starts once per press.
		/// </summary>
		Coroutine mSoundCoroutine;
        private bool playone = true;

		protected override void OnRegister()
		{	
			base.OnRegister();
			recordScale = transform.localScale;
			recordAngle = transform.localEulerAngles;
			recordParent = transform.parent;
			// Both controllers are looked up once at registration; OnPointerDown and OnDrag assume
			// they were found.
			m_WaterTracesCtrl = FindObjectOfType<BathroomWaterTracesControl>();
            m_ShowerHeadsView = FindObjectOfType<BathroomShowerHeadsView>();
        }

		protected override void OnUnRegister()
		{
			base.OnUnRegister();
		}

        public override void OnPointerDown(PointerEventData eventData)
        {   
            base.OnPointerDown(eventData);
            transform.localScale = toScale;
            transform.localPosition = Vector3.zero;
            aniC = GameObject.Find("bathCharacter").GetComponent<Animator>();
			soundManager.PlaySound(CustomSoundMapping.Map.CategoryButtonClick,SoundLayer.Main);
            // A new press clears any refusal from the previous press, so dragging works again.
            justOne = false;
			// With the water wiped off to nothing the item counts as finished, so dragging does no
			// wiping; a little water left is wiped off by the next drag over the body.
			if(m_WaterTracesCtrl.getWaterAlpha() <= 0f){
				isFinished = true;
			}
			else{
				isFinished = false;
			}
				

		}

        public override void OnPointerUp(PointerEventData eventData)
        {
            base.OnPointerUp(eventData);
            transform.position = startPos;
            transform.localScale = recordScale;
            transform.SetParent(recordParent);
            transform.SetAsFirstSibling();
            transform.localPosition = Vector3.zero;
            transform.localEulerAngles = recordAngle;
			gameData.EnableMoodAutoReduceSignal.Dispatch (true);
            playone = true;
			// Stops the looping wipe sound that OnDrag started with "3.04".
			soundManager.StopSound(new List<string>{"3.04"}, SoundLayer.Main);

        }

        public override void OnBeginDrag(PointerEventData eventData)
        {
            base.OnBeginDrag(eventData);
            transform.SetParent(moveParent);
			// The "Change" animator flag is off while dragging and set back on by OnEndDrag or by
			// finishing.
			aniC.SetBool("Change",false);

        }

        public override void OnDrag(PointerEventData eventData)
        {
			// After a refusal in this press, the item ignores drags, including movement, until the
			// next press.
			if(justOne){
				return;
			}
			base.OnDrag (eventData);
            transform.position = uiCamera.ScreenToWorldPoint(eventData.position);
            transform.position = transform.TransformPoint(offsetPos);
            // A finished item still follows the pointer but no longer wipes.
            if (isFinished)
            {
                return;
            }
			

            foreach (GameItemIDColliderObject item in CCCollider.GetComponents<GameItemIDColliderObject>(Camera.main, CCTool.GetUIToScreenPos(m_TriggerPoint.position)))
            {
                // No wiping happens until the shower heads are finished; the whole probe is
                // abandoned for that drag event.
                if (m_ShowerHeadsView.Finished() == false)
                {
                    return;
                }
                if (item.m_GameItemID == m_ItemID)
                {
                    // The accept or refuse result is drawn only when onlyOne is false. Drawing
                    // removes the result from randomArray, so results repeat only after
                    // randomArrayOld has refilled an empty pool.
                    if(onlyOne == false )
                    {
                        onlyOne = true;
                        if (randomArray.Count == 0)
                        {
                            randomArray = randomArrayOld.ToList();
                        }
                        int rd = UnityEngine.Random.Range(0, randomArray.Count);
                        randomBool = randomArray[rd];
                        randomArray.RemoveAt(rd);
                    }
                    // A refused draw releases the item at once; justOne stops further drags in
                    // this press.
                    if (randomBool == false && justOne == false)
                    {
                       
                        justOne = true;
                        OnPointerUp(curPointEventData);
                        gameData.playRefuseAni.Dispatch("refuse");
                    }

                    else if (m_WaterTracesCtrl.getWaterAlpha() < 0.1f)
                   {
                       m_WaterTracesCtrl.setWaterAlpha(0);
                       // The event system is turned off before the release, so no further pointer
                       // input reaches the scene after completion.
                       curEventSystem.enabled = false;
                       OnPointerUp(curPointEventData);
                       ShowFinishedEffect();
                       aniC.Play("common_smile02",0,0f);
			           aniC.SetBool("Change",true);
                   }

                    else
                    {
                        // The alpha drops by 0.01 on every drag event over the target. Starting
                        // from 0.5, it takes roughly 40 such events to go below 0.1.
                        m_WaterTracesCtrl.setWaterAlpha(m_WaterTracesCtrl.getWaterAlpha() - 0.01f);
						if (playone) {
							playone = false;
							soundManager.PlaySound (new List<string>{ "3.04" }, SoundLayer.Main, true);
						}
					}
                }
            }
        }
			
			
        public override void OnEndDrag(PointerEventData eventData)
        {
            base.OnEndDrag(eventData);
			aniC.SetBool("Change",true);
        }
	}
}
