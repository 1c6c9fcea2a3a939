/*
 * Runs a draggable bath-bottle tool. While it is dragged, the screen position of its trigger point
 * is hit-tested against colliders that carry its item id. The first matching hit takes a yes/no
 * value from the base class's random pool. A no drops the tool and dispatches a refuse animation.
 * A yes shows foam on the matched collider and plays drag sound and bubble effects. After each
 * drag step, if every foam control collected at scene start is shown, it hides the water traces,
 * disables the event system and plays the finish effect and smile.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using System.Linq;
using System;
using TabTale;
using TabTale.Zenmenia;
namespace TabTale.Zenmenia
{
public class BathroomBashBoottlesView : TallenorUIDragView
{
		int tPlayTime = 5;
		
		
		public UnityEngine.ParticleSystem m_Perticle;
		public Transform m_TriggerPoint;
		public GameItemID m_ItemID;
		
		private BathroomFoamControl[] mFinishedFoams;
		private BathroomWaterTracesControl m_WaterTracesCtrl;
		private Animator aniC;
		private Vector3 startPos;
		private AudioSource dragAudio;
		/// <summary>
		/// Keeps the bubble particle to one start per press; OnPointerDown sets it back to true.
		/// </summary>
		private bool onlyBubble = true; 
		void Start()
		{
			if (dragAudio == null)
			{
				dragAudio = gameObject.AddComponent<AudioSource>();
			}
			// The drag clip is loaded from Resources; the AudioSource is added only if none is set
			// yet.
			dragAudio.clip = Resources.Load<AudioClip>("Sounds/3.02");
		}
		protected override void OnRegister()
		{
			base.OnRegister();
			gameData.sceneStartSignal.AddListener(initFoam);
			// Scale, angle and parent are recorded here so OnPointerUp can put the bottle back
			// where it started.
			recordScale = transform.localScale;
			recordAngle = transform.localEulerAngles;
			
			recordParent = transform.parent;
			
			m_WaterTracesCtrl =FindObjectOfType<BathroomWaterTracesControl> ();
		}
		
		protected override void OnUnRegister()
		{
			gameData.sceneStartSignal.RemoveListener(initFoam);
			base.OnUnRegister();
		}
		private void initFoam(){
			// Runs on sceneStartSignal, which the scene manager sends after creating the foam
			// prefab, so the foam controls exist by then.
			mFinishedFoams = FindObjectsOfType<BathroomFoamControl>();
		}
		public override void OnPointerDown(PointerEventData eventData)
		{
			base.OnPointerDown(eventData);
			transform.localScale = toScale ;
			transform.localPosition = Vector3.zero;
			
			// Looks up the bath character's Animator by the name the scene manager gave it.
			aniC = GameObject.Find ("bathCharacter").GetComponent <Animator> ();
			soundManager.PlaySound(CustomSoundMapping.Map.CategoryButtonClick, SoundLayer.Main, false);
			onlyBubble = true;
			// Clearing justOne on each press lets the player try again after a refusal.
			justOne = false;
			playone = true;
		}
		
		public override void OnPointerUp(PointerEventData eventData)
		{
			base.OnPointerUp(eventData);
			transform.position = startPos;
			transform.localScale = recordScale;
			// The bottle returns to its recorded parent as first sibling, centred at local zero
			// with its recorded rotation.
			transform.SetParent(recordParent);
			transform.SetAsFirstSibling();
			transform.localPosition = Vector3.zero;
			
			
			transform.localEulerAngles = recordAngle;
			
			
		}
		
		public override void OnBeginDrag(PointerEventData eventData)
		{
			base.OnBeginDrag(eventData);
			// During the drag the bottle lives under moveParent so it can move over other UI.
			transform.SetParent(moveParent);
		}
		private bool playone = true;
		public override void OnDrag(PointerEventData eventData)
		{
			// After a refusal the rest of this drag is ignored until the next press.
			if (justOne)
			{
				return;
			}
			base.OnDrag(eventData);
			transform.position = uiCamera.ScreenToWorldPoint(eventData.position);
			// offsetPos is applied in the bottle's own local space after moving it under the
			// pointer.
			transform.position = transform.TransformPoint(offsetPos);
			foreach (var item in CCCollider.GetComponents<GameItemIDColliderObject>(Camera.main,CCTool.GetUIToScreenPos(m_TriggerPoint.position)))
			{
				
				if(item.m_GameItemID == m_ItemID ){
					if (!onlyOne)
					{
						onlyOne = true;
						// When the pool runs out it refills with a copy of randomArrayOld.
						if (randomArray.Count == 0)
						{
							randomArray = randomArrayOld.ToList();
						}
						// Random.Range with ints excludes the upper bound, so with 3 entries the
						// index is 0 to 2; removing it draws without replacement until the pool
						// refills.
						int randomIndex = UnityEngine.Random.Range(0, randomArray.Count);
						randomBool = randomArray [randomIndex];
						randomArray.RemoveAt(randomIndex);
						
					}
					if (!randomBool && !justOne)
					{
						
						justOne = true;
						// A refusal ends the press by calling OnPointerUp directly, which returns
						// the bottle home.
						OnPointerUp(curPointEventData);
						gameData.playRefuseAni.Dispatch("refuse");
					}
					else
					{
						item.GetComponent<BathroomFoamControl>().showFoam();
						
						
						// The drag sound is skipped when the Music layer is muted, and not
						// restarted while already playing.
						if(!dragAudio.isPlaying&&!soundManager.IsLayerMuted(SoundLayer.Music)){
							dragAudio.Play();
						}
						
						// "Pao" stays true until OnEndDrag or the finish step clears it.
						aniC.SetBool ("Pao",true);
						if (onlyBubble) {
							GameObject.Find ("bubble").GetComponent<ParticleSystem> ().Play ();
							onlyBubble = false;
						}
					}
				}
			}
			
			// Any foam not yet shown ends this step early; completion runs only once every
			// collected foam is showing, and an empty array completes at once.
			foreach (var item in mFinishedFoams)
			{
				if(!item.isShow()){
					return;
				}
			}
			m_WaterTracesCtrl.setTracesAlpha (0f);
			isFinished = true;
			// Disabling the event system stops all further pointer input once the step is done.
			curEventSystem.enabled  = false;
			OnPointerUp(curPointEventData);
			
			ShowFinishedEffect();
			aniC.Play("common_smile02",0,0);
			aniC.SetBool ("Pao",false);
		}
		public override void OnEndDrag(PointerEventData eventData)
		{
			base.OnEndDrag(eventData);
			aniC.SetBool ("Pao",false);
		}
		
		public bool Finished()
		{
			return isFinished;
		}

}
}
