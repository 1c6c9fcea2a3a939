/*
 * Gives the character its designed skin, either as a tint colour or as textures. Both commands
 * walk every SkinnedMeshRenderer under the character transform and pick renderers by lower-cased
 * object name. The texture command then dispatches GameDesignCharacterFinishedSignal so listeners
 * know the skin is applied. Both commands return early, with no signal sent, if the character
 * transform is missing.
 */
namespace TabTale.Zenmenia
{
    using strange.extensions.command.impl;
    using UnityEngine;

    public class GameDesignSkinColorByColorCommand : Command
    {
        /// <summary>
        /// Name fragments are matched against lower-cased object names, so "Head_01" and "HEAD_01"
        /// both match "head_".
        /// </summary>
        private static string _headKey = "head_";
        private static string _bodyKey = "body_";

        [Inject] public GameCharacterTypes characterType { get; set; }
        [Inject] public GameCharacterController curCharacterController { get; set; }
        [Inject] public GameData gameData { get; set; }
        

        public override void Execute()
        {
            if (curCharacterController.mCharacterTrans == null)
            {
                Debug.LogError("character is null");
                return;
            }

            SkinnedMeshRenderer[] pSkinnedMeshRenders = curCharacterController.mCharacterTrans.GetComponentsInChildren<SkinnedMeshRenderer>();
            for (int i = 0; i < pSkinnedMeshRenders.Length; i++)
            {
                // A renderer whose name contains either fragment gets the colour, so head and body
                // meshes are tinted alike.
                if (pSkinnedMeshRenders[i].gameObject.name.ToLower().Contains(_headKey) || pSkinnedMeshRenders[i].gameObject.name.ToLower().Contains(_bodyKey))
                {
                    // Reading .material gives this renderer its own material instance, so other
                    // objects that share the material are not tinted.
                    pSkinnedMeshRenders[i].material.color = gameData.GameDesignSkinColorByColor(characterType);
                }
            }
        }
    }

    public class GameDesignSkinColorByTextureCommand : Command
    {
        private static string _HeadKey = "head_";
        private static string _BodyKey = "body_";

        /// <summary>
        /// Both parts write the standard main texture slot; HasProperty below guards shaders that
        /// lack it.
        /// </summary>
        private static string _HeadProperty = "_MainTex";
        private static string _BodyProperty = "_MainTex";

        [Inject] public GameCharacterTypes characterType { get; set; }
        [Inject] public GameCharacterController curCharacterController { get; set; }
        [Inject] public GameData gameData { get; set; }
        [Inject] public GameDesignCharacterFinishedSignal gameDesignSkinColorFinishedSignal { get; set; }

        public override void Execute()
        {
            if (curCharacterController.mCharacterTrans == null)
            {
                Debug.LogError("character is null");
                return;
            }

            SkinnedMeshRenderer[] pSkinnedMeshRenders = curCharacterController.mCharacterTrans.GetComponentsInChildren<SkinnedMeshRenderer>();
            for (int i = 0; i < pSkinnedMeshRenders.Length; i++)
            {
                // Head is tested before body, so a name such as "body_head_01" that contains both
                // fragments gets the head texture.
                if (pSkinnedMeshRenders[i].gameObject.name.ToLower().Contains(_HeadKey))
                {
                    if (pSkinnedMeshRenders[i].material.HasProperty(_HeadProperty))
                    {
                        // GameData returns Resources paths keyed by Head and Body; GetTexture
                        // loads each path every time it is used.
                        pSkinnedMeshRenders[i].material.SetTexture(_HeadProperty, GetTexture(gameData.GameDesignSkinColorByTexture(characterType)[RoleMegaTypes.Head]));
                    }
                    else
                    {
                        Debug.LogError("can't find texture ");
                    }
                }
                else if (pSkinnedMeshRenders[i].gameObject.name.ToLower().Contains(_BodyKey))
                {
                    if (pSkinnedMeshRenders[i].material.HasProperty(_BodyProperty))
                    {
                        pSkinnedMeshRenders[i].material.SetTexture(_BodyProperty, GetTexture(gameData.GameDesignSkinColorByTexture(characterType)[RoleMegaTypes.Body]));
                    }
                    else
                    {
                        Debug.LogError("can't find texture ");
                    }
                }
            }

            // Dispatched after the loop even if some renderers logged a missing texture slot.
            gameDesignSkinColorFinishedSignal.Dispatch();
        }

        public Texture GetTexture(string pPath)
        {
            // Resources.Load returns null for a path it cannot find.
            return Resources.Load<Texture>(pPath);
        }
    }

    public class GameDesignSkinColorByColorSignal : strange.extensions.signal.impl.Signal<GameCharacterTypes, GameCharacterController>
	{
    }

    public class GameDesignSkinColorByTextureSignal : strange.extensions.signal.impl.Signal<GameCharacterTypes, GameCharacterController>
    {
    }

    public class GameDesignCharacterFinishedSignal : strange.extensions.signal.impl.Signal
    {
    }
}
