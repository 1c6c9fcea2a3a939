/*
 * Runs a brush tool dragged over the bath character. Starting a drag hides every foam control
 * collected at scene start. Matching colliders then take a yes/no value from the base class's
 * random pool. A yes slides the collider down, fades it out over two seconds and blocks further
 * hits for half a second. A no drops the brush and dispatches a refuse animation. Mood auto-reduce
 * is paused while the brush is held and resumed on release.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using System.Linq;
using TabTale.Zenmenia;
using SwrveUnity.Helpers;


namespace TabTale.Zenmenia
{
/// <summary>
/// A brush the player drags to remove foam colliders one at a time; the step finishes once
/// mItemCollidersLeft reaches zero.
/// </summary>
public class BathroomBrushDragView : TallenorUIDragView
{
		public Transform m_TriggerPoint;
		public GameItemID m_ItemID;

		private BathroomFoamControl[] mFinishedFoams;

		Vector3 startPos;
		private Animator ani;
		protected override void OnRegister()
		{
			base.OnRegister();
			gameData.sceneStartSignal.AddListener(initFoam);
			recordScale = transform.localScale;
			recordAngle = transform.localEulerAngles;
			
			recordParent = transform.parent;
			// The count is set back to 4 on each register; the fourth accepted hit finishes the
			// step.
			mItemCollidersLeft = 4;
		}
		private void initFoam(){
			mFinishedFoams = FindObjectsOfType<BathroomFoamControl>();
		}
		
		protected override void OnUnRegister()
		{
			gameData.sceneStartSignal.RemoveListener(initFoam);
			base.OnUnRegister();
		}
		private int mItemCollidersLeft = 4;
		public override void OnPointerDown(PointerEventData eventData)
		{
			base.OnPointerDown(eventData);
			transform.localScale = toScale ;
			transform.localPosition = Vector3.zero;
			
			// Looks up the bath character's Animator by the name the scene manager gave it.
			ani = GameObject.Find ("bathCharacter").GetComponent <Animator> ();
			soundManager.PlaySound(CustomSoundMapping.Map.CategoryButtonClick, SoundLayer.Main, false);
			// Pauses mood auto-reduce while the brush is held; OnPointerUp turns it back on.
			gameData.EnableMoodAutoReduceSignal.Dispatch(false);
			justOne = false;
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
			gameData.EnableMoodAutoReduceSignal.Dispatch(true);
			
		}

		public override void OnBeginDrag(PointerEventData eventData)
		{
		base.OnBeginDrag(eventData);
		transform.SetParent(moveParent);
			foreach (var item in mFinishedFoams)
			{
				// mFinishedFoams is filled on sceneStartSignal.
				item.hideFoam();
			}
			// "Change" is false during the drag and set true again in OnEndDrag or on finishing.
			ani.SetBool("Change", false);
		}
		private bool mCanClean = true;
		public override void OnDrag(PointerEventData eventData)
		{
			if (justOne)
			{
				return;
			}
			base.OnDrag(eventData);
			transform.position = uiCamera.ScreenToWorldPoint(eventData.position);
			transform.position = transform.TransformPoint(offsetPos);
			// Once finished, the brush still follows the pointer but cleans nothing more.
			if (isFinished)
			{
				return;
			}

			// mCanClean blocks new hits for the 0.5 s that StartTimer waits after an accepted one.
			if (!mCanClean)
			{
				return;
			}
			foreach (var item in CCCollider.GetComponents<GameItemIDColliderObject>(Camera.main,CCTool.GetUIToScreenPos(m_TriggerPoint.position)))
			{
				
				if(item.m_GameItemID== m_ItemID ){
					
					if (!onlyOne)
					{
						onlyOne = true;
						if (randomArray.Count == 0)
						{
							randomArray = randomArrayOld.ToList();
						}
						int randomIndex = UnityEngine.Random.Range(0, randomArray.Count);
						randomBool = randomArray [randomIndex];
						randomArray.RemoveAt(randomIndex);
						
					}
					if (!randomBool && !justOne)
					{
						
						justOne = true;
						OnPointerUp(curPointEventData);
						gameData.playRefuseAni.Dispatch("refuse");
					}
					else
					{
						
						// The coroutine must start while mCanClean is still true: it runs up to
						// its first yield right away and exits if it sees false, so swapping these
						// two lines would leave cleaning blocked.
						StartCoroutine(StartTimer());
						mCanClean = false;
						// Changing the id means this collider no longer matches m_ItemID, so it is
						// never counted twice.
						item.m_GameItemID = GameItemID.NONE_TOTAL;
						CCAction.MoveY(item.gameObject, item.gameObject.transform.position.y - 100, 250,LeanTweenType.linear);
						// The collider moves down while its alpha fades to 0 over 2 seconds.
						LeanTween.alpha(item.transform.gameObject, 0 ,2);
						
						soundManager.PlaySound (new List<string>{"3.01"}, SoundLayer.Main, false);
						// Example: from 4, the fourth accepted hit brings the count to 0 and
						// finishes the step.
						mItemCollidersLeft--;
						if (mItemCollidersLeft == 0)
						{
							OnPointerUp(curPointEventData);
							isFinished = true;
							ShowFinishedEffect();
							ani.Play("common_smile02", 0, 0);
							ani.SetBool("Change", true);
							
						}
						// Stops after one accepted collider per drag event.
						break;
					}
				}
				
				
			}
		}
		
		IEnumerator StartTimer()
		{
			if (!mCanClean)
			{
				yield break;
			}

			yield return new WaitForSeconds(0.5f);
			mCanClean = true;
		}
		public override void OnEndDrag(PointerEventData eventData)
		{
			base.OnEndDrag(eventData);
			ani.SetBool("Change", true);
		}
}
}
