/*
 * Holds an Animator reference on a game view; its Start and playRefuse methods currently perform
 * no actions.
 */
using UnityEngine;
using TabTale;
using TabTale.Zenmenia;
using SwrveUnity.Helpers;
using UnityEngine.UI;


	public class GameBathroomAnimationController : GameView
	{
		public Animator AniCtr;
		
		private void Start()
		{

		}

		public void playRefuse()
		{
		}
	}
