/*
 * The ids are reached through the shared static Map instance.
 */
namespace TabTale.Zenmenia
{
    using System.Collections.Generic;

    /// <summary>
    /// The sound ids of the game's common sounds, for SoundManager.PlaySound.
    /// </summary>
    public class CustomSoundMapping
    {
        /// <summary>
        /// Created once for the type; callers read through Map and do not make their own instance.
        /// </summary>
        public static readonly CustomSoundMapping Map = new CustomSoundMapping();

        /// <summary>
        /// Each getter builds a new one-item list on every read, so a caller that changes its list
        /// does not change what the next read returns.
        /// </summary>
        public List<string> CommonButtonClick { get { return new List<string> { "1.01" }; } }
        public List<string> CategoryButtonClick { get { return new List<string> { "category_button_click" }; } }
        public List<string> CategoryItemButtonClick { get { return new List<string> { "category_item_button_click" }; } }
        public List<string> itemUIClick { get { return new List<string> { "item_ui_click" }; } }
        public List<string> ClinicHeartBeating { get { return new List<string> { "clinic_heart_beating" }; } }
        public List<string> ClinicClipOn { get { return new List<string> { "clinic_clip_on" }; } }
        public List<string> ClinicClipDrop { get { return new List<string> { "clinic_clip_drop" }; } }
        public List<string> ClinicInjectionOn { get { return new List<string> { "clinic_injection_on" }; } }
        public List<string> ClinicXrayTip { get { return new List<string> { "clinic_xray_tip" }; } }
        public List<string> ClinicSpliceBone { get { return new List<string> { "clinic_splice_bone" }; } }
        public List<string> ClinicScarOverParticle { get { return new List<string> { "clinic_scar_over_particle" }; } }
    }
}
