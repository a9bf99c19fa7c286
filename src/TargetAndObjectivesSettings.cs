/*
 * Supplies the two messages shown after an activation attempt, each read by its setting name and
 * falling back to its attribute default when configuration sets none. Default is one synchronized
 * instance shared by the whole application domain.
 */
using System.Configuration;

namespace Garvorix.WebParts.TargetAndObjectives
{
    /// <summary>
    /// The web part's settings: the messages shown after an activation attempt.
    /// </summary>
    public sealed class TargetAndObjectivesSettings : ApplicationSettingsBase
    {
        private static readonly TargetAndObjectivesSettings _default =
            (TargetAndObjectivesSettings) Synchronized(new TargetAndObjectivesSettings());

        public static TargetAndObjectivesSettings Default
        {
            get { return _default; }
        }

        [ApplicationScopedSetting]
        [DefaultSettingValue("Thank you, the web part has been activated.")]
        public string MsgActivationSuccess
        {
            // Application-scoped, so read-only; the indexer key must match the property name.
            get { return (string) this["MsgActivationSuccess"]; }
        }

        [ApplicationScopedSetting]
        [DefaultSettingValue("Activation failed: the registration code was not accepted.")]
        public string MsgActivationFail
        {
            get { return (string) this["MsgActivationFail"]; }
        }
    }
}
