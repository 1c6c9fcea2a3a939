namespace TabTale.Zenmenia
{
    using UnityEngine;

    /// <summary>
    /// A character's ground shadow: it lies on the ground under the character, moved by
    /// offsetPos. scale is its normal size, which the rides that lift the character shrink and
    /// put back.
    /// </summary>
    public class GamePlayerShadowController : MonoBehaviour
    {
        public Vector3 offsetPos;
        public Vector3 scale = Vector3.one;

        private Transform mShadowTrans;

        void Awake()
        {
            mShadowTrans = new GameObject("Shadow").transform;
            mShadowTrans.SetParent(transform.parent, false);
            mShadowTrans.localScale = scale;
        }

        void LateUpdate()
        {
            mShadowTrans.localPosition = Vector3.Scale(transform.localPosition, new Vector3(1f, 0f, 1f)) + offsetPos;
        }

        public Transform getShadowTrans()
        {
            return mShadowTrans;
        }
    }
}
