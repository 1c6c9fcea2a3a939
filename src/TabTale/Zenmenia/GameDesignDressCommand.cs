/*
 * Puts the designed outfit for one character type on the character controller. Execute clears the
 * controller's dress-up references and requests every cloth string that GameData lists for the
 * type. It then keeps the command retained while a coroutine on the controller waits for all the
 * clothes to be ready.
 */
namespace TabTale.Zenmenia
{
	using UnityEngine;
	using System.Collections;
    using System.Collections.Generic;
	using strange.extensions.command.impl;

    public class RequestAddClothGroupSignal: strange.extensions.signal.impl.Signal<string , GameDressGroup>
    {

    }

	public class GameDesignDressCommand : Command
	{
		[Inject]
		public GameCharacterTypes characterType { get; set; }
		[Inject]
		public GameCharacterController curCharacterController { get; set; }
        [Inject]
        public ItemConfigModel itemConfigModel { get; set; }
        [Inject]
        public RequestClothAssetBundleSignal requestClothAssetBundleSignal { get; set; }
        [Inject]
        public GameData gameData { get; set; }
        [Inject]
        public GameRecordStateModel recordStateModel { get; set; }

        public override void Execute ()
		{
            Debug.Log("type : " + this.characterType);
			// Retain keeps the command alive after Execute returns, until AllDressReady calls
			// Release.
			Retain ();

            string[] pInfos = gameData.GameDesignDressInfos(characterType);

            // Old dress-up references are cleared first, so the readiness check covers only the
            // clothes requested below.
            curCharacterController.ClearDressupStatusRef();
            for (int i = 0; i < pInfos.Length; i++)
            {
                curCharacterController.RequestNewClothByDesign(pInfos[i], false);
            }

            // The coroutine runs on the controller because a Command cannot host coroutines
            // itself.
            curCharacterController.StartCoroutine(AllDressReady());
		}

        IEnumerator AllDressReady()
        {
            // This polls once per frame; if the clothes never become ready, Release is never
            // called.
            while (!curCharacterController.IsAllClothReady)
            {
                yield return new WaitForEndOfFrame();
            }

            Release();
        }
	}

	public class GameDesignDressSignal : strange.extensions.signal.impl.Signal<GameCharacterTypes, GameCharacterController>
	{
	}
}
