namespace TabTale.Zenmenia
{
    using UnityEngine;

    /// <summary>
    /// The screen mask under the main controller; TouchEnable says whether touches go through.
    /// </summary>
    public class GameScreenMask : MonoBehaviour
    {
        public bool TouchEnable { get; set; }
    }
}
