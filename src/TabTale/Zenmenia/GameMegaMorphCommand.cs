/*
 * Sets one morph channel on the character. Execute finds the first MegaMorph under the character
 * whose lower-cased object name contains GameData's mapping string for the morph type. It sets
 * that morph's channel at the given index to the given percent. If no name matches, nothing
 * changes. GameDesignFaceliftCommand triggers it through GameMegaMorphSignal, whose arguments fill
 * the injected properties in order.
 */
namespace TabTale.Zenmenia
{
    using UnityEngine;
    using strange.extensions.command.impl;

    public class GameMegaMorphCommand : Command
    {
        [Inject] public GameCharacterController curCharacterController { get; set; }

        [Inject] public RoleMegaTypes roleMegaType { get; set; }
        [Inject] public int roleMegaIndex { get; set; }
        [Inject] public float roleMegaContent { get; set; }
        [Inject] public GamePlayerDressController dressController { get; set; }
        [Inject] public GameData gameData { get; set; }

        public override void Execute()
        {
            MegaMorph[] pMegaMorphs = curCharacterController.mCharacterTrans.GetComponentsInChildren<MegaMorph>();

            for (int i = 0; i < pMegaMorphs.Length; i++)
            {
                if (pMegaMorphs[i].gameObject.name.ToLower().Contains(gameData.MegaMapping(roleMegaType)))
                {
                    pMegaMorphs[i].SetPercent(roleMegaIndex, roleMegaContent);
                    // Only the first match is changed, even if several objects share the name
                    // fragment.
                    break;
                }
            }
        }
    }

    public class GameMegaMorphSignal : strange.extensions.signal.impl.Signal<GameCharacterController, RoleMegaTypes, int, float>
    {
    }
}
