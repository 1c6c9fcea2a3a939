/*
 * Command that opens the rate-us prefab as a non-masked modal unless the service's NeverShow is
 * set. In that case it dispatches RateUsCloseSignal at once, so listeners carry on as if the popup
 * had closed.
 */
using strange.extensions.command.impl;

namespace TabTale.Zenmenia
{
	public class GameShowRateUsCommand : Command
	{
		private string mTargetPrefabName = "Commons/RateusPrefab";

        [Inject]
        public IModalityManager modalityManager { get; set; }
        [Inject]
        public IRateUsService rateUsService { get; set; }
        [Inject]
        public RateUsCloseSignal rateUsCloseSignal { get; set; }

		public override void Execute ()
		{
			RateUsService mRateUsService = (RateUsService)rateUsService;

			if (!mRateUsService.NeverShow) 
            {
                modalityManager.Add(new AppModalHandle(mTargetPrefabName, IModalMaskType.NonMasked), true);
            }
            else {
                rateUsCloseSignal.Dispatch();
            }
		}
	}

}
