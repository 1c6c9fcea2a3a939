/*
 * Button ids, grouped by the screen named in their prefix.
 */
namespace TabTale.Zenmenia
{
    /// <summary>
    /// The ids that GameCommonIdButtonView buttons send with GameCommonIdButtonSignal.
    /// </summary>
    public enum GameButtonID
    {
        /// <summary>
        /// No member sets its own value, so each number is its place in the list; Unity stores enum
        /// fields by number, so adding an id in the middle changes those after it.
        /// </summary>
        Invitation_Close,
        Invitation_GoNow,
        Photo_SavePhoto,
        Race_ChooseClose,
        Race_ChooseEasy,
        Race_ChooseHard,
        Race_Pause,
        Race_PauseClose,
        Race_PauseContinue,
        Race_PauseHome,
        Race_ResultClose,
        Race_ResultHome,
        Race_ResultReplay,
        RateUs_Close,
        RateUs_Later,
        RateUs_RateNow,
    }
}
