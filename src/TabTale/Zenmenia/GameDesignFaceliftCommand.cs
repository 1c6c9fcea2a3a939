/*
 * Applies the designed facial morph values for a character type. For each morph type in GameData's
 * facelift table, it sends one GameMegaMorphSignal per value, with the value's position as the
 * channel index. For example, an entry {Head, [0.2, 0.5]} sends (Head, 0, 0.2) and then (Head, 1,
 * 0.5).
 */
namespace TabTale.Zenmenia
{
	using System.Collections.Generic;
	using strange.extensions.command.impl;
	using UnityEngine;

	public class GameDesignFaceliftCommand: Command
	{
		[Inject] public GameCharacterTypes characterType {get;set;}
		[Inject] public GameData GameData {get;set;}
		[Inject] public GameMegaMorphSignal gameMegaMorphSignal {get;set;}
		[Inject] public GameCharacterController CurCharacterController {get;set;}

		public override void Execute()
		{
			Debug.LogWarning("design face lift : "+this.characterType);

			// Without a character transform there is nothing to morph, so no signals are sent.
			if (this.CurCharacterController.mCharacterTrans == null)
			{
				Debug.LogError("character is null");
				return;
			}

			foreach (KeyValuePair<RoleMegaTypes,float[]> kvp in this.GameData.GameDesignFaceliftInfos(this.characterType))
			{
				for (int i = 0; i < kvp.Value.Length; i++) 
				{
					this.gameMegaMorphSignal.Dispatch(this.CurCharacterController, kvp.Key, i, kvp.Value[i]);
				}
			}
		}
	}
	
	public class GameDesignFaceliftSignal : strange.extensions.signal.impl.Signal<GameCharacterTypes, GameCharacterController>
	{
	}
}
