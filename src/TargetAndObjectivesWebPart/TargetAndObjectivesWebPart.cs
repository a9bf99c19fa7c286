using System.ComponentModel;
using System.Web.UI.WebControls.WebParts;

namespace Garvorix.WebParts.TargetAndObjectives.TargetAndObjectivesWebPart
{
    /// <summary>
    /// The web part that the host puts on a page: it loads the user control, which does all the work,
    /// and keeps the settings and licence state that the control reads and writes.
    /// </summary>
    public class TargetAndObjectivesWebPart : Microsoft.SharePoint.WebPartPages.WebPart
    {
        private const string AscxPath =
            @"~/_CONTROLTEMPLATES/Garvorix.WebParts.TargetAndObjectives/TargetAndObjectivesWebPart/TargetAndObjectivesWebPartUserControl.ascx";

        public TargetAndObjectivesWebPart()
        {
            InstalledDate = string.Empty;
        }

        /// <summary>
        /// Path of the XML data file, set by an administrator at installation.
        /// </summary>
        [Personalizable(PersonalizationScope.Shared), WebBrowsable(true), Category("Target And Objective Settings"),
         WebDisplayName("DataPath")]
        public string DataPath { get; set; }

        /// <summary>
        /// 0 not yet activated, 1 activated, 2 activation failed.
        /// </summary>
        [Personalizable(PersonalizationScope.Shared)]
        public int IsActivated { get; set; }

        /// <summary>
        /// 0 trial not asked for, 1 trial over, 2 in trial.
        /// </summary>
        [Personalizable(PersonalizationScope.Shared)]
        public int IsExpired { get; set; }

        /// <summary>
        /// Start of the trial as the licence service gives it; empty until then.
        /// </summary>
        [Personalizable(PersonalizationScope.Shared)]
        public string InstalledDate { get; set; }

        [Personalizable(PersonalizationScope.Shared)]
        public string HostName { get; set; }

        public string ProductCode
        {
            get { return "TargetAndObjectivesWebPart"; }
        }

        public void SaveProperties()
        {
            SetPersonalizationDirty();
        }

        protected override void CreateChildControls()
        {
            var control = (TargetAndObjectivesWebPartUserControl) Page.LoadControl(AscxPath);
            control.WebPart = this;
            Controls.Add(control);
        }
    }
}
