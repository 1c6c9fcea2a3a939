/*
 * Runs the rubber-duck drag in the bathroom scene. When the scene starts, it collects every foam
 * controller, and starting a drag asks all of them to hide. Their hideFoam affects only foam that
 * is fully shown. While dragging, the item follows the pointer and probes the colliders under
 * m_TriggerPoint for m_ItemID. The first hit in a press draws an accept or refuse result from a
 * shuffled pool. A refusal releases the item and triggers the refuse animation. An accept starts
 * ProcessCompleteEvent, which blocks input, plays the duck animations, waits four seconds and
 * marks the item finished.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;

namespace TabTale.Zenmenia
{
	public class BathroomDuckView : TallenorUIDragView
	{    
        public Transform m_TriggerPoint;
        public GameItemID m_ItemID;
        public Animator mDuckAinmator;
        public GameBathroomSceneManager click;
        private int tPlayTime = 5;

        /// <summary>
        /// Filled only when sceneStartSignal fires, so OnBeginDrag needs the scene to have started
        /// before any drag.
        /// </summary>
        private BathroomFoamControl[] mFinishedFoams;
        private Vector3 startPos;
		
		
		private Animator aniC;
		protected override void OnRegister()
		{
			base.OnRegister();
            // The listener is removed again in OnUnRegister, so a re-registered view does not
            // collect foams twice.
            gameData.sceneStartSignal.AddListener(initFoam);
            recordScale = transform.localScale;
			recordAngle = transform.localEulerAngles;
			recordParent = transform.parent;
		}

		protected override void OnUnRegister()
		{
            gameData.sceneStartSignal.RemoveListener(initFoam);
			base.OnUnRegister();
		}
        private void initFoam()
        {
            mFinishedFoams = FindObjectsOfType<BathroomFoamControl>();
        }
        public override void OnPointerDown(PointerEventData eventData)
        {
            base.OnPointerDown(eventData);
            transform.localScale = toScale;
            transform.localPosition = Vector3.zero;
			soundManager.PlaySound(CustomSoundMapping.Map.CategoryButtonClick,SoundLayer.Main);
			// A new press clears the refusal lock from the previous press.
			justOne = false;
            aniC = GameObject.Find("bathCharacter").GetComponent<Animator>();
        }

        public override void OnPointerUp(PointerEventData eventData)
        {
            base.OnPointerUp(eventData);
            // The item is moved to startPos, then reparented and given a local position of zero,
            // so it ends at its parent's origin.
            transform.position = startPos;
            transform.localScale = recordScale;
            transform.SetParent(recordParent);
            transform.SetAsFirstSibling();
            transform.localPosition = Vector3.zero;
            transform.localEulerAngles = recordAngle;
			gameData.EnableMoodAutoReduceSignal.Dispatch (true);
        }

        public override void OnBeginDrag(PointerEventData eventData)
        {
            base.OnBeginDrag(eventData);
            transform.SetParent(moveParent);//fix layer and order
            // Foam that is growing, bouncing or already hidden ignores this call.
            foreach (BathroomFoamControl foam in mFinishedFoams)
            {
                foam.hideFoam();
            }
        }

        public override void OnDrag(PointerEventData eventData)
        {
			// After a refusal in this press, the item stays put and ignores drags until it is
			// pressed again.
			if(justOne){
				return;
			}
			
            base.OnDrag(eventData);

            transform.position = uiCamera.ScreenToWorldPoint(eventData.position);
            transform.position = transform.TransformPoint(offsetPos);

            //get gameobject on mouse position

            foreach (GameItemIDColliderObject item in CCCollider.GetComponents<GameItemIDColliderObject>(Camera.main, CCTool.GetUIToScreenPos(m_TriggerPoint.position)))
            {
                if (item.m_GameItemID == m_ItemID)
                {
                	// The accept or refuse result is drawn only when onlyOne is false. It is
                	// removed from randomArray, and the pool refills from randomArrayOld once it
                	// is empty.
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
                    if (randomBool == false && justOne == false)
                    {
						justOne = true;
                        OnPointerUp(curPointEventData);
                        gameData.playRefuseAni.Dispatch("refuse");
                    }
                    else{
                    	// The coroutine disables the event system in its first step, which runs
                    	// immediately, so no further pointer input reaches the scene while the
                    	// duck plays.
                    	StartCoroutine(ProcessCompleteEvent());
					}
                }
            }
        }

        public override void OnEndDrag(PointerEventData eventData)
        {
            base.OnEndDrag(eventData);
        }

        private IEnumerator ProcessCompleteEvent()
        {
			// Scene clicks and pointer input stay off for the four-second duck animation. Clicks
			// are allowed again at the end, but the event system is not turned back on here.
			click.noClick = false;
			curEventSystem.enabled = false;
            // The item moves to the world origin over 0.2 seconds while the character and duck
            // animations start.
            LeanTween.move(gameObject, Vector3.zero, 0.2f);

			gameData.playAnimSignal.Dispatch("Duck");
            mDuckAinmator.Play("Duck", 0, 0);
			yield return new WaitForSeconds (4);
			// The release happens only after the animation wait, so the item stays out of its slot
			// until the duck sequence ends.
			OnPointerUp(curPointEventData);
			isFinished = true;
			ShowFinishedEffect();
            click.noClick = true;
        }
	}
}
