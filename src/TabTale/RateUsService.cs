/*
 * Decides when to show a rate-us prompt, using satisfaction points, a cooldown and a never-show
 * flag stored in an injected state model. Init reads the point threshold and cooldown minutes from
 * config after injection. Each satisfaction call first resets the points if the bundle version is
 * newer than the saved one. It then adds points and asks ShouldShow without clearing them.
 * ShouldShowRateUs clears the points whenever it answers true. DialogResultEvent opens the store
 * page on a rate choice and can set the never-show flag.
 */
using System;
using UnityEngine;
using TabTale.Plugins.Ads.Banners;
using UnityEngine.Assertions;
using P31RestKit;
using System.Runtime.InteropServices;


namespace TabTale
{
    public class RateUsService : IRateUsService
    {

        [DllImport("__Internal")]
        private static extern void _DisplayRateUsModal(string applicationId);


        [Inject]
        public RateUsStateModel rateUsStateModel { get; set; }


        [Inject]
        public IAppInfo appInfoService { get; set; }
        
        [Inject]
        public GeneralParameterConfigModel generalParametersConfigModel { get; set; }


        /// <summary>
        /// When false, ShouldShow answers false whatever the points; SetActive toggles it.
        /// </summary>
        private bool serviceActive = true;


        private int satisfactionPointsThreshold;
        private int coolDown;


        [PostConstruct]
        public void Init()
        {
            // Both default to 0: a threshold of 0 lets any point total pass, and a cooldown of 0
            // means no wait between displays.
            satisfactionPointsThreshold = generalParametersConfigModel.GetInt("RateUsSatisfactionPointsThreshold", 0);
            coolDown = generalParametersConfigModel.GetInt("RateUsCoolDown", 0);
        }
        
        public bool SmallSatisfactionPointReached()
        {
            CheckLastAppVersionUpdatedByService();
            AddSatisfactionPoint(1);
            return ShouldShow(false);
        }

        public bool LargeSatisfactionPointReached()
        {
            CheckLastAppVersionUpdatedByService();
            // Adding the whole threshold lets one large event meet the threshold alone, as long as
            // the stored points are not negative.
            AddSatisfactionPoint(satisfactionPointsThreshold);
            return ShouldShow(false);
        }

        private void CheckLastAppVersionUpdatedByService()
        {
            string currVersion = appInfoService.BundleVersion;
            // The versions are compared part by part, a missing part counting as 0, so "2.0" is
            // newer than "1.2.3". Int32.Parse throws if a part of BundleVersion is not a number.
            string[] currVersionParts = currVersion.Split('.');
            string[] lastSavedVersionParts = rateUsStateModel.LastUpdateVersion.Split('.');
            // Example: current "1.3" against saved "1.2.5": part 0 gives 1 and 1, so the loop goes
            // on; part 1 gives 3 and 2, so it stops and 3 > 2 resets the points.
            int currVersionToInt = 0;
            int lastSavedVersionToInt = 0;
            bool parsingLastVersion = true;
            // If a saved part does not parse, it counts as 0, so the current version counts as
            // newer and the points are reset.
            for (int i = 0; currVersionToInt == lastSavedVersionToInt && i < Math.Max(currVersionParts.Length, lastSavedVersionParts.Length); i++)
            {
                currVersionToInt = i < currVersionParts.Length ? Int32.Parse(currVersionParts[i]) : 0;
                // Cleared first so a saved part past the end of the array counts as 0; the ||
                // short-circuits and skips TryParse in that case.
                lastSavedVersionToInt = 0;
                // &= keeps any single parse failure for the warning below.
                parsingLastVersion &= i >= lastSavedVersionParts.Length || Int32.TryParse(lastSavedVersionParts[i], out lastSavedVersionToInt);
            }
            
            if (!parsingLastVersion)
            {
                Debug.LogWarning("[RateUsService] Warning - Could not parse last version updated by rate us service");
            }
            
            // Only a later version counts as an update; an equal or earlier version keeps the saved
            // points.
            if (currVersionToInt > lastSavedVersionToInt)
            {
                // The new version string is saved so later calls compare against it.
                rateUsStateModel.LastUpdateVersion = currVersion;
                rateUsStateModel.SatisfactionPoints = 0;
            }
        }

        public bool NeverShow
        {
            get { return rateUsStateModel.NeverShow; }
        }
        
        public bool ShouldShowRateUs()
        {
            return ShouldShow(true);
        }

        public void SetActive(bool active)
        {
            serviceActive = active;
        }

        public void DialogResultEvent(RateUsDialogResult result, bool neverShow)
        {
            switch (result)
            {
                case RateUsDialogResult.RATE_ALWAYS:
                    Debug.Log("[RateUsService] OPENING STORE FOR RATING!!");
					Application.OpenURL("market://details?id=" + appInfoService.ApplicationId);
                    break;
                
                case RateUsDialogResult.NO_THANKS:
                default:
                    break;
            }
            
            if (neverShow)
            {
                // This only ever sets the flag; nothing here clears it.
                rateUsStateModel.NeverShow = true;
            }
        }

        private bool ShouldShow(bool resetPoints = true)
        {
            // Example: with coolDown 60 and LastDisplayed 30 minutes ago, TotalMinutes is 30 < 60,
            // so the answer is false regardless of points.
            if (!serviceActive || rateUsStateModel.NeverShow || DateTime.Now.Subtract(rateUsStateModel.LastDisplayed).TotalMinutes < coolDown || 
                rateUsStateModel.SatisfactionPoints < satisfactionPointsThreshold)
            {
                return false;
            }

            // Only ShouldShowRateUs passes true; the satisfaction calls leave the points in place.
            if (resetPoints)
            {
                rateUsStateModel.SatisfactionPoints = 0;
            }
            
            return true;
        }


        private void AddSatisfactionPoint(int points)
        {
            rateUsStateModel.SatisfactionPoints += points;
        }
    }
}
