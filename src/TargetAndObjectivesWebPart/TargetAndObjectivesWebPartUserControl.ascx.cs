using Microsoft.SharePoint;
using Microsoft.SharePoint.WebControls;
using System;
using System.Data;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using Garvorix.WebParts.TargetAndObjectives.Business.Objects;
using Garvorix.WebParts.TargetAndObjectives.Business.Rules;
using Garvorix.WebParts.TargetAndObjectives.WS_Registration;
using Microsoft.SharePoint.Utilities;

namespace Garvorix.WebParts.TargetAndObjectives.TargetAndObjectivesWebPart
{
    /// <summary>
    /// This is the user control behind the web part. On every request OnPreRender decides what is
    /// visible from the web part's IsActivated and IsExpired values. The objective, target,
    /// achievement and calendar areas are panels toggled on and off, and selections between
    /// postbacks are carried in label text.
    /// </summary>
    public class TargetAndObjectivesWebPartUserControl : UserControl
    {
        #region Controls

        protected global::Garvorix.WebParts.TargetAndObjectives.ClassResources.TargetsAndObjectives1 DsObjectives;
        protected global::Garvorix.WebParts.TargetAndObjectives.ClassResources.TargetsAndObjectives1 DsTargets;
        protected global::Microsoft.SharePoint.SPWeb SpwCurr;
        protected global::System.Web.UI.WebControls.Panel pnlTrial;
        protected global::System.Web.UI.WebControls.Label lblDaysLeft;
        protected global::System.Web.UI.WebControls.LinkButton lnkActivateMe;
        protected global::System.Web.UI.WebControls.Panel pnlLanding;
        protected global::System.Web.UI.HtmlControls.HtmlTableRow trTrialMsg;
        protected global::System.Web.UI.WebControls.Button btnTry;
        protected global::System.Web.UI.HtmlControls.HtmlTableRow trTrialExpiry;
        protected global::System.Web.UI.HtmlControls.HtmlTableRow trActivationMsg;
        protected global::System.Web.UI.WebControls.Label lblActivationMessage;
        protected global::System.Web.UI.WebControls.TextBox txtRegCode;
        protected global::System.Web.UI.WebControls.RequiredFieldValidator RequiredFieldValidator2;
        protected global::System.Web.UI.WebControls.Button btnActivate;
        protected global::System.Web.UI.WebControls.HiddenField hdnActiveStatus;
        protected global::System.Web.UI.WebControls.Panel pnlTargetAndObjectives;
        protected global::System.Web.UI.WebControls.Label ErrorLabel;
        protected global::System.Web.UI.WebControls.Label lblStyleBlock;
        protected global::System.Web.UI.WebControls.LinkButton lbtnShowObjectives;
        protected global::System.Web.UI.WebControls.Panel divCalendar;
        protected global::System.Web.UI.WebControls.DropDownList ddlMonthPicker;
        protected global::System.Web.UI.WebControls.DropDownList ddlYearPicker;
        protected global::System.Web.UI.WebControls.Calendar calDatePicker;
        protected global::System.Web.UI.WebControls.Button btnCancelCalendar;
        protected global::System.Web.UI.WebControls.Label lblTargetOfCalendar_ID;
        protected global::System.Web.UI.WebControls.Label lblDivThatCalledCalendar_ID;
        protected global::System.Web.UI.WebControls.Panel divNewObjective;
        protected global::System.Web.UI.WebControls.Label lblNewObjTitle;
        protected global::System.Web.UI.WebControls.TextBox txtNewObjTitle;
        protected global::System.Web.UI.WebControls.RequiredFieldValidator rfvNewObjTitle;
        protected global::System.Web.UI.WebControls.Label lblNewObjStatusNotes;
        protected global::System.Web.UI.WebControls.TextBox txtNewObjStatusNotes;
        protected global::System.Web.UI.WebControls.Button btnSubmitNewObj;
        protected global::System.Web.UI.WebControls.Button btnCancelNewObj;
        protected global::System.Web.UI.WebControls.Panel divGridOfObjective;
        protected global::System.Web.UI.WebControls.Label lblObjectivesTitle;
        protected global::System.Web.UI.WebControls.DataGrid dgObjectives;
        protected global::System.Web.UI.WebControls.Label lblNoObjective;
        protected global::System.Web.UI.WebControls.LinkButton lbtnNewObjective;
        protected global::System.Web.UI.WebControls.Panel divNewTarget;
        protected global::System.Web.UI.WebControls.Label lblNewTargetTitle;
        protected global::System.Web.UI.WebControls.TextBox txtNewTargetTitle;
        protected global::System.Web.UI.WebControls.RequiredFieldValidator rfvNewTargetTitle;
        protected global::System.Web.UI.WebControls.Label lblNewTargetDeadline;
        protected global::System.Web.UI.WebControls.TextBox txtNewTargetDeadline;
        protected global::System.Web.UI.WebControls.ImageButton btnNewTargetDeadline;
        protected global::System.Web.UI.WebControls.RequiredFieldValidator rfvNewTargetDeadline;
        protected global::System.Web.UI.WebControls.Label lblNewTargetStatus;
        protected global::System.Web.UI.WebControls.DropDownList ddlNewTargetStatus;
        protected global::System.Web.UI.WebControls.Button btnSubmitNewTarget;
        protected global::System.Web.UI.WebControls.Button btnCancelNewTarget;
        protected global::System.Web.UI.WebControls.Panel divGridOfTarget;
        protected global::System.Web.UI.WebControls.Label lblTheEnteredDate;
        protected global::System.Web.UI.WebControls.Label lblTargetsTitle;
        protected global::System.Web.UI.WebControls.Label lblTargetsRowFilter;
        protected global::System.Web.UI.WebControls.DataGrid dgTargets;
        protected global::System.Web.UI.WebControls.Label lblNoTarget;
        protected global::System.Web.UI.WebControls.LinkButton lbtnNewTarget;
        protected global::System.Web.UI.WebControls.Panel divNewOrEditAchVal;
        protected global::System.Web.UI.WebControls.Label lblAchievementID;
        protected global::System.Web.UI.WebControls.Label lblAchTargID;
        protected global::System.Web.UI.WebControls.Label lblAchievementValue;
        protected global::System.Web.UI.WebControls.ListBox ddlAchievementValue;
        protected global::System.Web.UI.WebControls.CustomValidator rfvAchievementValue;
        protected global::System.Web.UI.WebControls.Label lblAchDateStamp;
        protected global::System.Web.UI.WebControls.TextBox txtAchievementDatestamp;
        protected global::System.Web.UI.WebControls.ImageButton btnNewAchievementDatestamp;
        protected global::System.Web.UI.WebControls.RequiredFieldValidator rfvAchievementDateStamp;
        protected global::System.Web.UI.WebControls.Button btnEditAchVal;
        protected global::System.Web.UI.WebControls.Button btnNewAchVal;
        protected global::System.Web.UI.WebControls.Button btnDeleteAchVal;
        protected global::System.Web.UI.WebControls.Button btnCancelAchVal;

        #endregion

        #region WebPart Property

        /// <summary>
        /// This is set by the owning web part. OnPreRender does nothing while it is null, and every
        /// handler reads DataPath, ProductCode and the activation fields from it.
        /// </summary>
        public TargetAndObjectivesWebPart WebPart { get; set; }

        #endregion

        #region Control Event subscriber

        /// <summary>
        /// Actions need to perform before render.
        /// </summary>
        /// <param name="e">Specific parameters.</param>
        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);

            // Without the owning web part there is no activation state to read, so the panels keep
            // the visibility they already had.
            if (WebPart == null)
            {
                return;
            }

            // The activation flag is written to a hidden field on every render so that the page
            // can read it.
            hdnActiveStatus.Value = WebPart.IsActivated.ToString();

            // 1 is the only activated state. Anything else, including 2 after a failed activation,
            // takes the landing path.
            if (WebPart.IsActivated == 1)
            {
                ShowWebPart();
                pnlTrial.Visible = false;
            }
            else // Not activated
            {
                // This runs first so that it can hide the trial panel. In the trial branch below,
                // ShowWebPart then overrides pnlLanding and pnlTargetAndObjectives; swapping the
                // order would leave the landing page showing.
                ShowLandingPage();

                // btnTry_Click sets 2 when the service reports the trial as not expired, so the
                // full web part is shown with the trial banner.
                if (WebPart.IsExpired == 2)
                {
                    ShowWebPart();

                    pnlTrial.Visible = true;

                    // The trial window is 30 days counted from InstalledDate. If the web part was
                    // installed 10.5 days ago, the span is 19.5 days; TimeSpan.Days truncates it,
                    // so the label reads 19.
                    if (WebPart.InstalledDate != string.Empty)
                    {
                        TimeSpan daySpan =
                            Convert.ToDateTime(WebPart.InstalledDate).AddDays(30).Subtract(
                                DateTime.Now);
                        lblDaysLeft.Text = "You have " + daySpan.Days + " days remaining to try this web part";
                    }
                }

                // 1 is set when the service reports the trial as expired, and it shows the expiry
                // row instead of the try message. Both 0 and 2 take the else branch.
                if (WebPart.IsExpired == 1)
                {
                    trTrialExpiry.Visible = true;
                    trTrialMsg.Visible = false;
                }
                else
                {
                    trTrialExpiry.Visible = false;
                    trTrialMsg.Visible = true;
                }
            }
        }

        /// <summary>
        ///  Actions will be performed when landing page loads.
        /// </summary>
        protected void ShowLandingPage()
        {
            pnlLanding.Visible = true;
            pnlTargetAndObjectives.Visible = false;
            pnlTrial.Visible = false;
        }

        /// <summary>
        ///  Actions will be performed when any web part page loads.
        /// </summary>
        protected void ShowWebPart()
        {
            pnlTargetAndObjectives.Visible = true;
            LoadTargetAndObjectives();
            pnlLanding.Visible = false;
        }

        /// <summary>
        ///  Event will be fired when user clicks Try me web part button.
        /// </summary>
        /// <param name="sender">Button instance.</param>
        /// <param name="e">Specific parameters.</param>
        protected void btnTry_Click(object sender, EventArgs e)
        {
            SPSite site = SPContext.Current.Site;
            WebPart.HostName = site.HostName;

            Activation objActivation = new Activation();
            // The service is asked only while IsExpired is 0. Once it is 1 or 2, further clicks
            // change nothing until lnlActivateMe_Click or a failed activation sets it back to 0.
            if (WebPart.IsExpired == 0)
            {
                string ticks = WebPart.InstalledDate;
                string getTicks;
                bool isexpired = objActivation.IsExpired(WebPart.HostName, WebPart.ProductCode, ticks, out getTicks);

                // An empty value from the service keeps the current InstalledDate. A non-empty one
                // replaces it and drives the days-remaining count in OnPreRender.
                if (!string.IsNullOrEmpty(getTicks))
                {
                    WebPart.InstalledDate = getTicks;
                }

                // true maps to 1 and false maps to 2; 0 remains the value for "not yet checked".
                WebPart.IsExpired = isexpired ? 1 : 2;
            }
        }

        /// <summary>
        /// Event will be fired when login page acitvate me link button has been clicked.
        /// </summary>
        /// <param name="sender">Link button instance.</param>
        /// <param name="e">Specific parameters.</param>
        protected void lnlActivateMe_Click(object sender, EventArgs e)
        {
            // This is set back to 0 so that OnPreRender shows the landing page with the try
            // message row rather than the expiry row.
            WebPart.IsExpired = 0;

            /* Reset land page. */
            txtRegCode.Text = string.Empty;
            trActivationMsg.Visible = false;   
        }

        /// <summary>
        /// Event will be fired while clicking activate button on login page.
        /// </summary>
        /// <param name="sender">Button instance.</param>
        /// <param name="e">Specific parameters.</param>
        protected void BtnActivateOnClick(object sender, EventArgs e)
        {
            /* Reset msg. */
            lblActivationMessage.Text = string.Empty;
            // Red is the default. Only a message containing "activated" turns it green below, so
            // the wording of the two activation messages in settings decides the colour.
            lblActivationMessage.Style["color"] = "red";
            trActivationMsg.Visible = false;

            /* Get host name. */
            SPSite site = SPContext.Current.Site;
            WebPart.HostName = site.HostName;

            // When the page is invalid no message is set, so the message row below stays hidden.
            if (Page.IsValid)
            {
                Activation objActivation = new Activation();
                // The code is trimmed before it is checked. The host name of the current site
                // collection is sent with it, so a code is checked against the host on which it is
                // entered.
                bool result = objActivation.Validate(txtRegCode.Text.Trim(), WebPart.ProductCode, WebPart.HostName);

                string msg;
                if (result)
                {
                    msg = TargetAndObjectivesSettings.Default.MsgActivationSuccess;
                    WebPart.IsActivated = 1;
                    WebPart.SaveProperties();
                }
                else
                {
                    msg = TargetAndObjectivesSettings.Default.MsgActivationFail;
                    // A failed attempt records 2, not 0. A running trial (2) drops back to 0, so
                    // only the landing page shows until Try is pressed again; an expired trial (1)
                    // keeps its value.
                    WebPart.IsActivated = 2;

                    if (WebPart.IsExpired == 2)
                    {
                        WebPart.IsExpired = 0;
                    }
                    WebPart.SaveProperties();
                }

                lblActivationMessage.Text = msg;

                if (msg.Contains("activated"))
                {
                    lblActivationMessage.Style["color"] = "green";
                }

                lblActivationMessage.Visible = true;
            }

            if (lblActivationMessage.Text != string.Empty)
            {
                trActivationMsg.Visible = true;
            }            
        }

        #endregion

        #region 1 - Objective Grid Events

        /// <summary>
        /// Binds the Objectives data grid, determines if Admin to set properties.
        /// </summary>
        protected void BindObjectiveGrid()
        {
            //  Polls the Objective data and binds the Objective Grid
            using (var objObjectives = new Objectives(WebPart.DataPath))
            {
                using (DataView dvObjGridBind = objObjectives.GetAllObjectives())
                {
                    dgObjectives.Enabled = true;
                    dgObjectives.DataSource = dvObjGridBind;
                    dgObjectives.DataBind();

                    // The "no objective" label is visible only when the bind produced no rows.
                    lblNoObjective.Visible = (dgObjectives.Items.Count == 0);
                }
            }

            //  Determines if user has proper permissions
            if (!IsAdmin())
            {
                // Columns 3 and 4 and the new-objective link are hidden for anyone who is not a
                // site collection administrator. This runs after every bind.
                HideObjectiveModification();
            }
        }

        /// <summary>
        /// Adds an objective row.
        /// </summary>
        /// <returns>Return value is an int object.</returns>
        protected int GoToAddObjectives()
        {
            using (var objObjectives = new Objectives(WebPart.DataPath))
            {
                using (var objObjectiveInfo = new ObjectiveInfo())
                {
                    // Title and notes are stored HTML-encoded. The edit path decodes them for the
                    // text boxes and encodes again on save, so every save stores exactly one level
                    // of encoding.
                    objObjectiveInfo.Title = SPEncode.HtmlEncode(txtNewObjTitle.Text);
                    objObjectiveInfo.StatusNotes = SPEncode.HtmlEncode(txtNewObjStatusNotes.Text);
                    return objObjectives.AddObjective(objObjectiveInfo);
                }
            }
        }

        /// <summary>
        /// Activates the Add New Objective ‘div’ to have user enter requisite values for a
        /// new objective row.
        /// </summary>
        /// <param name="sender">LinkButton instance.</param>
        /// <param name="e">Specific parameters.</param>
        protected void LbtnNewObjectiveOnClick(object sender, EventArgs e)
        {
            //  Hide the Objective grid ‘div’ and display the New Objective 'div'
            divGridOfObjective.Visible = false;
            divNewObjective.Visible = true;
            // The fields are cleared when the form opens so that values from a previous entry do
            // not reappear.
            ClearObjectiveFields();
        }

        /// <summary>
        /// Submits a new objective to the data stream and updates gui for finished action.
        /// </summary>
        /// <param name="sender">Button instance.</param>
        /// <param name="e">Specific parameters.</param>
        protected void BtnSubmitNewObjOnClick(object sender, EventArgs e)
        {
            try
            {
                GoToAddObjectives();
                BindObjectiveGrid();
            }
            catch (Exception theException)
            {
                ShowMessage("Error in btnSubmitNewObj_OnClick(): " + theException);
            }

            // This runs even after a failed add, so the user always returns to the objective grid,
            // with any error shown in ErrorLabel.
            HideAddNewObjectives();
        }

        /// <summary>
        /// If user decides not to add a new objective, this event is triggered and returns
        /// the users to the Objectives 'div' to browse data.
        /// </summary>
        /// <param name="sender">Button instance.</param>
        /// <param name="e">Specific parameters.</param>
        protected void BtnCancelNewObjOnClick(object sender, EventArgs e)
        {
            HideAddNewObjectives();
        }

        #region 1.0 Objectives Grid Events

        /// <summary>
        /// The Objectives grid is set up as an editable grid and this event will fire
        /// when the pencil (edit) icon is selected in the home cell of any given row.
        /// Method determines which row is being requested to be edited and sets the 
        /// EditIndexItem accordingly. The Objective grid is then re-bound for editing.
        /// </summary>
        /// <param name="sender">DataGrid instance.</param>
        /// <param name="e">Specific parameters.</param>
        protected void DgObjectivesOnEditCommand(object sender, DataGridCommandEventArgs e)
        {
            // The grid must be rebound to render the chosen row with its edit template.
            dgObjectives.EditItemIndex = e.Item.ItemIndex;
            BindObjectiveGrid();
        }

        /// <summary>
        /// The Objectives grid is set up as an editable grid and this event will fire
        /// if an 'x' icon is selected in any given edit mode row in the grid.
        /// </summary>
        /// <param name="source">DataGrid instance.</param>
        /// <param name="e">Specific parameters.</param>
        protected void DgObjectivesOnCancelCommand(object source, DataGridCommandEventArgs e)
        {
            // -1 means no row is in edit mode; LoadTargetAndObjectives rebinds the grid only while
            // the value is -1.
            dgObjectives.EditItemIndex = -1;
            BindObjectiveGrid();
        }

        /// <summary>
        /// The Objectives grid is set up as an editable grid and this event will fire
        /// if an 'Update' icon is selected in any given edit mode row in the grid.
        /// </summary>
        /// <param name="source">DataGrid instance.</param>
        /// <param name="e">Specific parameters.</param>
        protected void DgObjectivesOnUpdateCommand(object source, DataGridCommandEventArgs e)
        {
            try
            {
                using (var objObjectives = new Objectives(WebPart.DataPath))
                {
                    using (var objObjectiveInfo = new ObjectiveInfo())
                    {
                        // Cell 0 holds the objective key as text. The cell indexes used here
                        // follow the grid's column order, so reordering the columns breaks these
                        // lookups.
                        int objId = int.Parse(e.Item.Cells[0].Text);
                        objObjectiveInfo.ObjectiveId = objId;

                        //  Get the Edited new data value for the objective.
                        objObjectiveInfo.Title = SPEncode.HtmlEncode(((TextBox) e.Item.Cells[1].FindControl("txtTitle")).Text);
                        // The bound cell text is stored HTML-encoded, so the grid's edit box holds
                        // encoded text. It is decoded first so that encoding it again stores a
                        // single level of encoding, as with Title.
                        objObjectiveInfo.StatusNotes =
                            SPEncode.HtmlEncode(HttpUtility.HtmlDecode(((TextBox) e.Item.Cells[2].Controls[0]).Text));

                        objObjectives.UpdateObjective(objObjectiveInfo);
                    }
                }

                // The grid leaves edit mode only after a successful update. After a failure the
                // row stays in edit mode and the input is kept.
                dgObjectives.EditItemIndex = -1;
                BindObjectiveGrid();
            }
            catch (Exception ex)
            {
                ShowMessage("Error in dgObjectives_UpdateCommand(): " + ex);
            }
        }

        /// <summary>
        /// The Objectives grid is set up as an editable grid and this event will fire
        /// if an 'X' icon is selected in any given row.
        /// </summary>
        /// <param name="source">DataGrid instance.</param>
        /// <param name="e">Specific parameters.</param>
        protected void DgObjectivesOnDeleteCommand(object source, DataGridCommandEventArgs e)
        {
            try
            {
                using (var objObjectives = new Objectives(WebPart.DataPath))
                {
                    int objId = int.Parse(e.Item.Cells[0].Text);

                    // Delete a Objective
                    objObjectives.DeleteObjective(objId);
                }

                //  ReBind the results.
                BindObjectiveGrid();
            }
            catch (Exception ex)
            {
                ShowMessage("Error in dgObjectives_DeleteCommand(): " + ex);
            }
        }

        /// <summary>
        /// The Objectives grid is filtered to show the Target 'divs' with their respective
        /// Target grids below. The div with the grid uses the rowFilter property to display
        /// only those data rows that were selected in this method. 
        /// </summary>
        /// <param name="sender">DataGrid instance.</param>
        /// <param name="e">Specific parameters.</param>
        protected void DgObjectivesOnSelect(object sender, EventArgs e)
        {
            // The key of the chosen objective is kept in a label so that it survives postbacks.
            // Every later BindTargetsGrid and GoToAddTarget uses it as the parent filter.
            lblTargetsRowFilter.Text = dgObjectives.SelectedItem.Cells[0].Text;
            BindTargetsGrid();
            ShowTargetGrid();
        }

        #endregion

        /// <summary>
        /// This is a clean-up method that clears any fields for aesthetical purposes
        /// used when going to the Add New Objective 'div'.
        /// </summary>
        protected void ClearObjectiveFields()
        {
            txtNewObjTitle.Text = string.Empty;
            txtNewObjStatusNotes.Text = string.Empty;
        }

        /// <summary>
        /// This is a GUI method showing the Objectives 'div'. 
        /// </summary>
        protected void HideAddNewObjectives()
        {
            divGridOfObjective.Visible = true;
            divGridOfTarget.Visible = false;
            divNewObjective.Visible = false;
        }

        #endregion

        #region 2 - Shows the Targets Grid for any given Objective

        /// <summary>
        /// This is a helper method that provide navigation to the associated Targets grid
        /// for any given objective.
        /// </summary>
        protected void ShowTargetGrid()
        {
            divGridOfObjective.Visible = false;
            divGridOfTarget.Visible = true;
            lbtnShowObjectives.Visible = true;
        }

        #endregion

        #region Determine Admin rights for use of objectives Grid

        /// <summary>
        /// This is a helper method that hides the objective grid's edit and delete buttons.
        /// </summary>
        protected void HideObjectiveModification()
        {
            // Indexes 3 and 4 follow the grid's column order; these are the edit and delete
            // columns.
            dgObjectives.Columns[3].Visible = false;
            dgObjectives.Columns[4].Visible = false;
            lbtnNewObjective.Visible = false;
        }

        #endregion

        /// <summary>
        /// Event that binds the Title column objective value to the Objective grid.
        /// (This will display a 'nice' looking title to the user.)
        /// </summary>
        /// <param name="sender">Label Control instance.</param>
        /// <param name="e">Specific parameters.</param>
        protected void LblTitleOnDataBinding(object sender, EventArgs e)
        {
            var lblTitle = (Label) sender;
            var container = (DataGridItem) lblTitle.NamingContainer;
            // Title is shown exactly as stored. Because stored text is already HTML-encoded, the
            // label shows the literal characters the user typed.
            lblTitle.Text = DataBinder.Eval(container.DataItem, "Title").ToString();
        }

        #region 2.1 Targets GRID

        /// <summary>
        /// Tasks binding Target Grid.
        /// </summary>
        protected void BindTargetsGrid()
        {
            using (var objTargets = new Targets(WebPart.DataPath))
            {
                // DataGrid renders an empty cell as "&nbsp;". A selected objective row with an
                // empty key cell therefore arrives as that text, and it is turned into an empty
                // filter and then into id 0 rather than being passed to Convert.ToInt32. Any other
                // non-numeric text still throws FormatException there.
                if (lblTargetsRowFilter.Text == "&nbsp;")
                {
                    lblTargetsRowFilter.Text = string.Empty;
                }

                int objId;
                if (string.IsNullOrEmpty(lblTargetsRowFilter.Text))
                {
                    // 0 stands for "no objective selected".
                    objId = 0;
                }
                else
                {
                    objId = Convert.ToInt32(lblTargetsRowFilter.Text);
                }

                using (DataView dv = objTargets.GetAllTargets(objId))
                {
                    dgTargets.Enabled = true;
                    dgTargets.DataSource = dv;
                    dgTargets.DataBind();

                    // The "no target" label is visible only when the bind produced no rows.
                    lblNoTarget.Visible = (dgTargets.Items.Count == 0);
                }
            }
        }

        /// <summary>
        /// Adds a target row for the currently selected objective.
        /// </summary>
        protected int GoToAddTarget()
        {
            using (var objTargets = new Targets(WebPart.DataPath))
            {
                using (var objTargetInfo = new TargetInfo())
                {
                    objTargetInfo.Title = SPEncode.HtmlEncode(txtNewTargetTitle.Text);
                    objTargetInfo.Deadline = SPEncode.HtmlEncode(txtNewTargetDeadline.Text);

                    if (!string.IsNullOrEmpty(lblTargetsRowFilter.Text))
                    {
                        objTargetInfo.ObjectiveId = int.Parse(lblTargetsRowFilter.Text);
                    }
                    else
                    {
                        // Without a selected objective there is no parent key.
                        // BtnSubmitNewTargetOnClick catches this, shows the message and still
                        // returns to the grid.
                        throw new Exception("Couldn't get ParentID foreign key for new Target.");
                    }

                    // Status is stored as the display text, and DdlStatusOnDataBinding finds it
                    // again by text. The item texts of both status lists must therefore match the
                    // stored values.
                    objTargetInfo.Status = ddlNewTargetStatus.SelectedItem.Text;
                    return objTargets.AddTarget(objTargetInfo);
                }
            }
        }

        /// <summary>
        /// Event will be triggered when click on "New target" button.
        /// </summary>
        /// <param name="sender">LinkButton instance.</param>
        /// <param name="e">Specific parameters.</param>
        protected void LbtnNewTargetOnClick(object sender, EventArgs e)
        {
            ShowAddNewTarget();
            ClearTargetFields();
        }

        /// <summary>
        /// Event will be triggered when add new Target by clicking submit.
        /// </summary>
        /// <param name="sender">Button instance.</param>
        /// <param name="e">Specific parameters.</param>
        protected void BtnSubmitNewTargetOnClick(object sender, EventArgs e)
        {
            try
            {
                GoToAddTarget();
                BindTargetsGrid();
            }
            catch (Exception ex)
            {
                ShowMessage("Error in btnSubmitNewTarget_Click(): " + ex.Message);
            }

            HideAddNewTarget();
        }

        /// <summary>
        /// Event will be triggered when cancel add Target operation.
        /// </summary>
        /// <param name="sender">Button instance.</param>
        /// <param name="e">Specific parameters.</param>
        protected void BtnCancelNewTargetOnClick(object sender, EventArgs e)
        {
            HideAddNewTarget();
        }

        #region 2.1.1 - Targets Grid events

        #region 2.1.1.1 - Targets DataBound event

        /// <summary>
        /// This event handles binding the correct values to the controls contained within the Targets data grid.
        /// </summary>
        /// <param name="sender">DataBoundGrid instance.</param>
        /// <param name="e">Specific parameters.</param>
        protected void DgTargetsOnItemDataBound(object sender, DataGridItemEventArgs e)
        {
            try
            {
                /* Binding status column. */
                if (e.Item.ItemType == ListItemType.Item || e.Item.ItemType == ListItemType.AlternatingItem)
                {
                    var status = (Label)e.Item.FindControl("lblStatus");

                    if (status != null)
                    {
                        status.Text = ((DataRowView)e.Item.DataItem).Row["Status"].ToString();
                    }

                    /* Binding deadline column. */
                    var deadline = (Label) e.Item.FindControl("lblDeadline");

                    if (deadline != null)
                    {
                        deadline.Text = string.Format("{0:d}",
                                                                                    ((DataRowView) e.Item.DataItem).Row["Deadline"]);
                    }

                    var title = (Label)e.Item.FindControl("lblTitle");

                    if (title != null)
                    {
                        title.Text = ((DataRowView)e.Item.DataItem).Row["Title"].ToString();
                    }
                }

                // dgTargets.DataSource is a live DataView only while DataBind runs inside
                // BindTargetsGrid. The AchievementRecord table is read from the same DataSet that
                // the view belongs to, so that DataSet must hold it.
                var dsTargets = (DataView)dgTargets.DataSource;
                DataSet ds = dsTargets.Table.DataSet;

                // Create a DataView for the embedded TargetID's AchievementRecords
                var dv =
                    new DataView(ds.Tables["AchievementRecord"]);

                // This will be the Row being data bound (to be checked).
                if (DataBinder.Eval(e.Item.DataItem, "TargetID") == null)
                {
                    return;
                }

                int objId = Convert.ToInt32(DataBinder.Eval(e.Item.DataItem, "TargetID"));
                // For target 7 the filter reads AchTargID = '7', which keeps only that target's
                // achievement rows.
                dv.RowFilter = "AchTargID = '" + objId + "'";

                var lbtnAddAchVal = (LinkButton)e.Item.FindControl("lbtnAddAchVal");
                var dgAchVal = (DataGrid)e.Item.FindControl("dgAchVal");

                // Load the child data grid AchValue grid that matches.
                if (dv.Count > 0)
                {
                    // If the target has achievements, the nested grid is shown and the add link is
                    // hidden.
                    dgAchVal.Visible = true;
                    lbtnAddAchVal.Visible = false;
                    dgAchVal.DataSource = dv;
                    dgAchVal.DataBind();
                }
                    // Show the 'add an achievement' link because this is a Sub-Data grid (and has no values)
                else
                {
                    var lblForeignKeyForNewAchVal = (Label) e.Item.FindControl("lblForeignKeyForNewAchVal");
                    if (lblForeignKeyForNewAchVal != null)
                    {
                        // The target key from cell 0 is stored next to the add link, and
                        // LbtnAddAchValOnClick reads it from there.
                        lblForeignKeyForNewAchVal.Text = e.Item.Cells[0].Text;
                    }

                    lbtnAddAchVal.Visible = true;
                    dgAchVal.Visible = false;
                }
            }
            catch (Exception ex)
            {
                ShowMessage("Error in dgTargets_ItemDataBound(): " + ex.Message);
            }
        }

        #endregion

        #region 2.1.1.2 - Targets event

        /// <summary>
        /// Event will be triggered when press "edit" image on Targets grid.
        /// </summary>
        /// <param name="source">DataGrid instance.</param>
        /// <param name="e">Specific parameters.</param>
        protected void DgTargetsOnEditCommand(object source, DataGridCommandEventArgs e)
        {
            dgTargets.EditItemIndex = e.Item.ItemIndex;
            // The grid is rebound so the chosen row renders in edit mode.
            BindTargetsGrid();
        }

        /// <summary>
        /// Event will be triggered when cancel the operation of editing Targets grid.
        /// </summary>
        /// <param name="source">DataGrid instance.</param>
        /// <param name="e">Specific parameters.</param>
        protected void DgTargetsOnCancelCommand(object source, DataGridCommandEventArgs e)
        {
            //  Clear index of EditItem rows.
            dgTargets.EditItemIndex = -1;
            BindTargetsGrid();
        }

        /// <summary>
        /// Event will be triggered after update the Targets grid.
        /// </summary>
        /// <param name="source">DataGrid instance.</param>
        /// <param name="e">Specific parameters.</param>
        protected void DgTargetsOnUpdateCommand(object source, DataGridCommandEventArgs e)
        {
            try
            {
                using (var objTargets = new Targets(WebPart.DataPath))
                {
                    using (var objTargetInfo = new TargetInfo())
                    {
                        // Get the Primary Key of the data row being udated
                        int objId = int.Parse(e.Item.Cells[0].Text);
                        // Cell 0 holds the target key. Cells 1 to 3 hold the title, status and
                        // deadline edit controls, in column order.
                        objTargetInfo.TargetId = objId;

                        // Get the Edited new data value for the target.
                        objTargetInfo.Title = SPEncode.HtmlEncode(((TextBox) e.Item.Cells[1].FindControl("txtTitle")).Text);
                        objTargetInfo.Status =
                            ((DropDownList) e.Item.Cells[2].FindControl("ddlStatus")).SelectedItem.Text;
                        objTargetInfo.Deadline =
                            SPEncode.HtmlEncode(((TextBox) e.Item.Cells[3].FindControl("tbxEditDeadline")).Text);

                        objTargets.UpdateTarget(objTargetInfo);
                    }
                }

                // The grid leaves edit mode only after a successful update. After a failure the
                // row stays editable and the input is kept.
                dgTargets.EditItemIndex = -1;
                BindTargetsGrid();
            }
            catch (Exception ex)
            {
                ShowMessage("Error in dgTargets_UpdateCommand(): " + ex.Message);
            }
        }

        /// <summary>
        /// Event will be triggered while click image of delete icon on Targets grid.
        /// </summary>
        /// <param name="source">DataGrid instance.</param>
        /// <param name="e">Specific parameters.</param>
        protected void DgTargetsOnDeleteCommand(object source, DataGridCommandEventArgs e)
        {
            try
            {
                using (var objTargets = new Targets(WebPart.DataPath))
                {
                    int objId = Convert.ToInt32(e.Item.Cells[0].Text);
                    // Delete a Target
                    objTargets.DeleteTarget(objId);
                }

                BindTargetsGrid();
            }
            catch (Exception ex)
            {
                ShowMessage("Error in dgTargets_DeleteCommand(): " + ex.Message);
            }
        }

        #endregion

        #region 2.1.1.3 - Targets item change event

        /// <summary>
        /// This event handles any item events that take place in the Targets data grid. Functionality
        /// includes, calling the Target deadline calendar ‘div’ and after having selected a date 
        /// closing the calendar, and re-displaying the Target grid.
        /// </summary>
        /// <param name="source">Datagird instance.</param>
        /// <param name="e">Specific parameters.</param>
        protected void DgTargetsOnItemCommand(object source, DataGridCommandEventArgs e)
        {
            switch (e.CommandName)
            {
                case "New":
                    ShowAddNewTarget();
                    ClearTargetFields();
                    break;
                    // Toggles the calendar
                case "btn_Click":
                    try
                    {
                        // This stores the plain control ID, not the unique ID.
                        // CalDatePickerOnSelectionChanged finds it with FindControlRecursive,
                        // which returns the first control with that ID in depth-first order. The
                        // calling div is stored by UniqueID because it is resolved with
                        // Page.FindControl.
                        lblTargetOfCalendar_ID.Text = "tbxEditDeadline";
                        lblDivThatCalledCalendar_ID.Text = divGridOfTarget.UniqueID;
                        ShowTargetDate();
                    }
                    catch (Exception ex)
                    {
                        ShowMessage("Error in dgTargets_ItemCommand.btn_Click(): " + ex.Message);
                    }
                    break;
            }
        }

        #endregion

        #endregion

        /// <summary>
        /// This is a GUI method showing the Objectives grid. 
        /// </summary>
        /// <param name="sender">LinkButton instance</param>
        /// <param name="e">Specific parameters.</param>
        protected void LbtnShowObjectivesOnClick(object sender, EventArgs e)
        {
            BindObjectiveGrid();
            HideAddNewObjectives();
        }

        /// <summary>
        /// Event will be triggered when click new Target deadline button.
        /// </summary>
        /// <param name="sender">Button instance.</param>
        /// <param name="e">Specific parameters.</param>
        protected void BtnNewTargetDeadlineOnClick(object sender, ImageClickEventArgs e)
        {
            lblTargetOfCalendar_ID.Text = txtNewTargetDeadline.ID;
            lblDivThatCalledCalendar_ID.Text = divNewTarget.UniqueID;
            divNewTarget.Visible = false;
            divCalendar.Visible = true;
            // The calendar opens on the current month.
            calDatePicker.TodaysDate = System.DateTime.Today;
        }

        /// <summary>
        /// This event binds the Title value of the Targets grid row to its edit text box.
        /// </summary>
        /// <param name="sender">TextBox instance.</param>
        /// <param name="e">Specific parameters.</param>
        protected void TxtTitleOnDataBinding(object sender, EventArgs e)
        {
            var objtxtTitle = (TextBox) sender;
            var container = (DataGridItem) objtxtTitle.NamingContainer;
            // The title is decoded so the user edits plain text; the update handlers encode it
            // again.
            objtxtTitle.Text = HttpUtility.HtmlDecode(DataBinder.Eval(container.DataItem, "Title").ToString());
        }

        /// <summary>
        /// Event will triggered when opening targets grid webpart.
        /// </summary>
        /// <param name="sender">TextBox instance.</param>
        /// <param name="e">Specific parameters.</param>
        protected void TbxOnDataBinding(object sender, EventArgs e)
        {
            var objDeadline = (TextBox) sender;
            var container = (DataGridItem) objDeadline.NamingContainer;
            // "{0:d}" is the current culture's short date pattern. It is the same pattern
            // ToShortDateString uses for the calendar result and the default dates.
            objDeadline.Text = String.Format("{0:d}", DataBinder.Eval(container.DataItem, "Deadline"));
        }

        /// <summary>
        /// This event is called when a new item is added to Targets grid.  It is used to add any DropDown
        /// list not bound to the database. In this case there is one drop down list in the StatusCell of 
        /// the Targets grid. 
        /// </summary>
        /// <param name="sender">DropDownList instance.</param>
        /// <param name="e">Specific parameters.</param>
        protected void DdlStatusOnDataBinding(object sender, EventArgs e)
        {
            var objStatus = (DropDownList) sender;
            var container = (DataGridItem) objStatus.NamingContainer;
            // A status that matches no item makes FindByText return null and IndexOf return -1.
            // That clears the selection, and the list then falls back to its first item.
            objStatus.SelectedIndex =
                objStatus.Items.IndexOf(objStatus.Items.FindByText(
                                            DataBinder.Eval(container.DataItem, "Status").ToString()));
        }

        /// <summary>
        /// this is a GUI method activating the New Target 'div'.
        /// </summary>
        protected void ShowAddNewTarget()
        {
            divGridOfTarget.Visible = false;
            divNewTarget.Visible = true;
        }

        /// <summary>
        /// This is a GUI method concealing the New Target 'div'.
        /// </summary>
        protected void HideAddNewTarget()
        {
            divGridOfTarget.Visible = true;
            divNewTarget.Visible = false;
        }

        /// <summary>
        /// This is a GUI method showing the Target Deadline Calendar.
        /// </summary>
        protected void ShowTargetDate()
        {
            divGridOfTarget.Visible = false;
            divCalendar.Visible = true;
        }
        
        /// <summary>
        /// Clears values in the Target fields.  Used for aesthetical purposes during New
        /// Target Grid Form.
        /// </summary>
        protected void ClearTargetFields()
        {
            txtNewTargetTitle.Text = String.Empty;
            // -1 clears the selection. A DropDownList with items then reports its first item as
            // selected, which is what GoToAddTarget stores when the user picks nothing.
            ddlNewTargetStatus.SelectedIndex = -1;
            // The default deadline is today's short date.
            txtNewTargetDeadline.Text = System.DateTime.Now.ToShortDateString();
        }

        #endregion

        #region 3 - Grid of Achievements

        /// <summary>
        /// This event add a new AchValue into the AchievementRecord table.
        /// </summary>
        /// <param name="sender">Button instance.</param>
        /// <param name="e">Specific parameters.</param>
        protected void BtnNewAchValOnClick(object sender, EventArgs e)
        {
            // ValidateListBox is one of the page validators, so nothing is added without a
            // selected value.
            if (!Page.IsValid)
            {
                return;
            }

            try
            {
                using (var objAchievements = new Achievements(WebPart.DataPath))
                {
                    using (var objAchievementInfo = new AchievementInfo())
                    {
                        //  Get Foreign Key reference
                        objAchievementInfo.TargetId = int.Parse(lblAchTargID.Text);

                        //  Get user entered data
                        objAchievementInfo.AchievementValue = int.Parse(ddlAchievementValue.SelectedValue);
                        objAchievementInfo.AchievementDateStamp = SPEncode.HtmlEncode(txtAchievementDatestamp.Text);

                        objAchievements.AddAchievement(objAchievementInfo);
                    }
                }

                // The target grid is shown and rebound before the form is hidden, so the new value
                // appears right away.
                ShowTargetGrid();
                BindTargetsGrid();
                HideAddEditAchievement();
            }
            catch (Exception ex)
            {
                ShowMessage("Error in btnNewAchVal_Click(): " + ex.Message);
            }
        }

        /// <summary>
        /// This event modifies the AchValue cell for any given targetID.
        /// </summary>
        /// <param name="sender">Button instance</param>
        /// <param name="e">Specific parameters.</param>
        protected void BtnEditAchValOnClick(object sender, EventArgs e)
        {
            try
            {
                using (var objAchievements = new Achievements(WebPart.DataPath))
                {
                    using (var objAchievementInfo = new AchievementInfo())
                    {
                        //  Get Primary Key
                        objAchievementInfo.AchievementId = int.Parse(lblAchievementID.Text);

                        //  Get User entered data
                        objAchievementInfo.AchievementValue = int.Parse(ddlAchievementValue.SelectedValue);
                        objAchievementInfo.AchievementDateStamp = SPEncode.HtmlEncode(txtAchievementDatestamp.Text);

                        objAchievements.UpdateAchievement(objAchievementInfo);
                    }
                }

                HideAddEditAchievement();
                BindTargetsGrid();
            }
            catch (Exception ex)
            {
                ShowMessage("Error in btnEditAchVal_Click(): " + ex.Message);
            }
        }

        /// <summary>
        /// This event deletes an achievement from the AchievementRecord.
        /// </summary>
        /// <param name="sender">Button instance.</param>
        /// <param name="e">Specific parameters.</param>
        protected void BtnDeleteAchValOnClick(object sender, EventArgs e)
        {
            try
            {
                using (var objAchievements = new Achievements(WebPart.DataPath))
                {
                    //  Collect Data keys.
                    int objId = int.Parse(lblAchievementID.Text);

                    //  Delete Achievement.
                    objAchievements.DeleteAchivement(objId);
                }

                HideAddEditAchievement();
                BindTargetsGrid();
            }
            catch (Exception ex)
            {
                ShowMessage("Error in btnNewAchVal_Click(): " + ex.Message);
            }
        }

        /// <summary>
        /// This event cancels the AchValue add or maintenance form.
        /// </summary>
        /// <param name="sender">Button instance.</param>
        /// <param name="e">Specific parameters.</param>
        protected void BtnCancelAchValOnClick(object sender, EventArgs e)
        {
            EnsureChildControls();
            HideAddEditAchievement();
        }

        #region 3.1 - AchievementValue Grid Events

        /// <summary>
        /// This event handles removing the colomn headers from the AchValues data grid.
        /// </summary>
        /// <param name="sender">Datagrid instance.</param>
        /// <param name="e">Specific parameters.</param>
        protected void DgAchValOnItemCreated(object sender, DataGridItemEventArgs e)
        {
            // Each nested achievement grid shows only its data rows, with no header or footer.
            if (e.Item.ItemType == ListItemType.Header | e.Item.ItemType == ListItemType.Footer)
            {
                e.Item.Visible = false;
            }
        }

        /// <summary>
        /// This event handles grid changes of index.
        /// </summary>
        /// <param name="sender">DataGrid instance.</param>
        /// <param name="e">Sspecific parameters.</param>
        protected void DgAchValOnSelectedIndexChanged(object sender, EventArgs e)
        {
            try
            {
                // Non-admins cannot open the edit form; their selection is ignored.
                if (!IsAdmin())
                {
                    return;
                }

                // This must run before the FindByText below, because it clears and refills the
                // list; in the other order the selection would be lost.
                LoadAchievementValues();

                //FOR UPDATE
                lblAchievementID.Text = ((DataGrid) sender).SelectedItem.Cells[0].Text;
                lblAchTargID.Text = ((DataGrid) sender).SelectedItem.Cells[1].Text;

                ddlAchievementValue.SelectedIndex =
                    ddlAchievementValue.Items.IndexOf(
                        ddlAchievementValue.Items.FindByText(((DataGrid) sender).SelectedItem.Cells[2].Text));

                txtAchievementDatestamp.Text = ((DataGrid) sender).SelectedItem.Cells[4].Text;

                ShowAddEditAchievement();
                ShowEditDeleteButtons();
            }
            catch (Exception ex)
            {
                ShowMessage("Error in dgAchVal_SelectedIndexChanged(): " + ex.Message);
            }
        }

        #endregion

        /// <summary>
        /// This event is the 'add an achievement' linkbutton that is placed in a cell adjacent to any 
        /// target lacking an achievement in the AchievementRecord table.  It calls the Add AchValue  ‘div’ .
        /// </summary>
        /// <param name="sender">LinkButton instance.</param>
        /// <param name="e">Specific parameters.</param>
        protected void LbtnAddAchValOnClick(object sender, EventArgs e)
        {
            try
            {
                // The label sits in the same naming container as the link, and
                // DgTargetsOnItemDataBound filled it with the target key.
                lblAchTargID.Text =
                    ((Label) ((LinkButton) sender).Parent.FindControl("lblForeignKeyForNewAchVal")).
                        Text;
                ClearAchivementFields();
                LoadAchievementValues();
                // Edit and delete are hidden because a new entry has no achievement id yet.
                HideEditDeleteButtons();

                ShowAddEditAchievement();
            }
            catch (Exception ex)
            {
                ShowMessage("Error in lbtnAddAchVal_Click(): " + ex.Message);
            }
        }

        /// <summary>
        /// This event calls the AchValue Calendar 'div' to set the 'date of achievement'
        /// AchievementDateStamp column.
        /// </summary>
        /// <param name="sender">ImageButton instance.</param>
        /// <param name="e">Specific parameters.</param>
        protected void BtnNewAchievementDatestampOnClick(object sender, ImageClickEventArgs e)
        {
            lblTargetOfCalendar_ID.Text = txtAchievementDatestamp.ID;
            lblDivThatCalledCalendar_ID.Text = divNewOrEditAchVal.UniqueID;
            ShowAchievementDate();
        }

        /// <summary>
        /// Loads the AchievementValue drop down control.
        /// </summary>
        protected void LoadAchievementValues()
        {
            ddlAchievementValue.Items.Clear();

            // This adds 101 items, 0 through 100 inclusive, with text equal to value.
            for (int x = 0; x <= 100; x++)
            {
                ddlAchievementValue.Items.Add(new ListItem(x.ToString(), x.ToString()));
            }
        }

        /// <summary>
        /// Clears the Add AchievementValue form of any left over data, this is for default and aesthetical purposes.
        /// </summary>
        protected void ClearAchivementFields()
        {
            lblAchievementID.Text = "";
            // Once LoadAchievementValues has filled the list, "0" is its first item.
            ddlAchievementValue.SelectedValue = "0";
            txtAchievementDatestamp.Text = System.DateTime.Now.ToShortDateString();
        }

        /// <summary>
        /// Shows the Achievement calendar 'div'.
        /// </summary>
        protected void ShowAchievementDate()
        {
            divNewOrEditAchVal.Visible = false;
            divCalendar.Visible = true;
        }
        
        /// <summary>
        /// Hides the Add/Edit Achievement 'div' form used for date of achievement.
        /// </summary>
        protected void HideAddEditAchievement()
        {
            divNewOrEditAchVal.Visible = false;
            divGridOfTarget.Visible = true;
        }

        /// <summary>
        /// Shows the Add/Edit Achievement 'div'.
        /// </summary>
        protected void ShowAddEditAchievement()
        {
            divNewOrEditAchVal.Visible = true;
            divGridOfTarget.Visible = false;
        }

        /// <summary>
        /// This method shows the edit and delete buttons of the add/edit achievement form.
        /// </summary>
        protected void ShowEditDeleteButtons()
        {
            btnEditAchVal.Visible = true;
            btnDeleteAchVal.Visible = true;
        }

        protected void HideEditDeleteButtons()
        {
            btnEditAchVal.Visible = false;
            btnDeleteAchVal.Visible = false;
        }

        #endregion

        #region 4 - Calendar Utilities

        /// <summary>
        /// This event relates to the pulldown menus located below the calendar, to be used
        /// to quickly change month names and years.
        /// </summary>
        /// <param name="sender">DropDownList instance.</param>
        /// <param name="e">Specific parameters.</param>
        protected void SetCalendar(object sender, EventArgs e)
        {
            // Month item values are the numbers 1 to 12 from LoadTargetAndObjectives, so the
            // parsed text reads "<month number> 1, <year>" and is parsed with the current culture.
            // Setting TodaysDate moves the visible month to it.
            calDatePicker.TodaysDate = Convert.ToDateTime(
                                           ddlMonthPicker.SelectedItem.Value + " 1, " +
                                           ddlYearPicker.SelectedItem.Value);
        }

        /// <summary>
        /// This event is called when the SelectionChanged event is fired OnClick from the
        /// Calendar Control.  It writes the selected date into the text box that called the calendar
        /// and shows the 'div' that called it again.
        /// </summary>
        /// <param name="sender">Calendar instance.</param>
        /// <param name="e">Specific parameters.</param>
        protected void CalDatePickerOnSelectionChanged(object sender, EventArgs e)
        {
            try
            {
                // The short date string keeps the same format as the default values in the date
                // text boxes.
                string SelectedDate = calDatePicker.SelectedDate.ToShortDateString();
                // An empty target ID means no caller was recorded. The date is then dropped, and
                // only the calendar is hidden.
                if (lblTargetOfCalendar_ID.Text.Length > 0)
                {
                    string controlvaluepair = lblTargetOfCalendar_ID.Text;
                    string ParentControl = lblDivThatCalledCalendar_ID.Text;
                    ((TextBox)FindControlRecursive(this, controlvaluepair)).Text = SelectedDate;
                    (this.Page.FindControl(ParentControl)).Visible = true;
                }
            }
            catch (Exception ex)
            {
                ShowMessage("Error in calDatePicker_SelectionChanged(): " + ex.Message);
            }
            // This runs whether or not the write-back succeeded.
            divCalendar.Visible = false;
        }

        /// <summary>
        /// This event is called when the Datepicker is rendered. It allows the rendering of cell color
        /// based on a rule. This rule changes the color of the Current day to light gray on the Calendar.
        /// </summary>
        /// <param name="sender">Calendar instance.</param>
        /// <param name="e">Specific parameters.</param>
        protected void CalDatePickerOnDayRender(object sender, DayRenderEventArgs e)
        {
            DateTime cellDate = e.Day.Date;
            // Comparing short-date strings ignores the time of day.
            if (cellDate.ToString("d") == DateTime.Now.ToString("d"))
            {
                e.Cell.BackColor = Color.LightGray;
            }
        }

        /// <summary>
        /// This event cancels the Calendar by toggling the divs' back and forth between form and calendar.
        /// </summary>
        /// <param name="sender">Button instance.</param>
        /// <param name="e">Specific parameters.</param>
        protected void BtnCancelCalendarOnClick(object sender, EventArgs e)
        {
            try
            {
                divCalendar.Visible = false;
                string ParentDiv = lblDivThatCalledCalendar_ID.Text;
                (this.Page.FindControl(ParentDiv)).Visible = true;
            }
            catch (Exception ex)
            {
                ShowMessage("Error in btnCancelCalendar_Click(): " + ex.Message);
            }
        }

        #endregion

        #region Helper methods

        /// <summary>
        /// Generic Show Exception message, displays to the user any error in an error label.
        /// </summary>
        /// <param name="message">Exception error message.</param>
        protected void ShowMessage(string message)
        {
            ErrorLabel.Visible = true;
            ErrorLabel.Text = message;
        }

        /// <summary>
        /// Determine if user is admin.
        /// </summary>
        /// <returns>Returns a boolean value.</returns>
        protected bool IsAdmin()
        {
            // This also caches the context web in SpwCurr. IsSiteAdmin is true only for site
            // collection administrators.
            SpwCurr = SPControl.GetContextWeb(Context);
            return SpwCurr.CurrentUser.IsSiteAdmin;
        }

        /// <summary>
        /// Load web part and preload tasks.
        /// </summary>
        protected void LoadTargetAndObjectives()
        {
            // The header style is rewritten as label text on every render; the image it uses lives
            // under _layouts.
            lblStyleBlock.Text =
                "<style type=\"text/css\">" +
                ".dgHeader { " +
                "	background: url('/_layouts/images/Garvorix.WebParts.TargetAndObjectives/topgrad.gif');" +
                "background-repeat: repeat-x;" +
                " color: White; font-weight: bold; white-space: nowrap; text-align: center; } </style>";

            lblTheEnteredDate.Text = System.DateTime.Now.ToShortDateString();

            #region Validate Admin controlled dataPath Web Part property

            try
            {
                // DataPath is a file path on the web server. A missing file is created on first
                // use, and errors from checking or creating it appear as a message rather than an
                // exception.
                if (File.Exists(WebPart.DataPath) == false)
                {
                    CreateDataFile();
                }
            }
            catch (Exception)
            {
                ShowMessage("Error verifying existence of the data file specified in WebPart property " +
                            "\"Target And Objective Settings->DataPath\".  Please have your administrator check the directory permissions. (Perhaps the Web Part was not installed globally?) ");
            }

            #endregion

            #region Calendar loader to return DAY, MONTH, YEAR

            // LoadTargetAndObjectives runs on every PreRender. The month and year lists are
            // rebuilt only while the calendar is hidden, so a pick made in them while the calendar
            // is open is not reset.
            if (!divCalendar.Visible)
            {
                // Load the month DropDownList
                ddlMonthPicker.Items.Clear();
                CultureInfo ci = System.Globalization.CultureInfo.CurrentCulture;
                int i = 1;

                // AbbreviatedMonthNames has 13 entries, and the last one is empty for 12-month
                // calendars. The filter drops it, so the item values run 1 to 12 and line up with
                // DateTime.Month.
                foreach (string oneMonth in
                    ci.DateTimeFormat.AbbreviatedMonthNames.Where(oneMonthLoopVariable => oneMonthLoopVariable != String.Empty))
                {
                    ddlMonthPicker.Items.Add(new ListItem(oneMonth, i.ToString()));
                    i++;
                }

                ddlMonthPicker.Items.FindByValue(System.DateTime.Now.Month.ToString()).Selected = true;

                // Load the year DropDownList
                ddlYearPicker.Items.Clear();

                // Load 20 years prior to today and 20 years after to the current year dropdown list object
                for (int j = DateTime.Now.Year - 20; j <= System.DateTime.Now.Year + 20; j++)
                {
                    ddlYearPicker.Items.Add(new ListItem(j.ToString(), j.ToString()));
                }

                // The list holds 41 years, from the current year minus 20 to the current year plus
                // 20, so the current year is always present.
                ddlYearPicker.Items.FindByValue(System.DateTime.Now.Year.ToString()).Selected = true;

                calDatePicker.TodaysDate = System.DateTime.Today;
            }

            #endregion

            #region Loader that triggers Objectives 'Div'

            if (divGridOfObjective.Visible)
            {
                try
                {
                    // Only the visible grid is rebound, and only when no row is in edit mode, so
                    // the edit row bound by the edit handler is kept.
                    if (dgObjectives.EditItemIndex == -1)
                    {
                        BindObjectiveGrid();
                    }
                }
                catch (Exception ex)
                {
                    ShowMessage("Error in dgObjectives_Load(): " + ex.Message);
                }
            }

            #endregion

            #region Loader that triggers Targets 'div'

            if (divGridOfTarget.Visible)
            {
                // The link back to the objectives is visible only while the target grid is
                // showing.
                lbtnShowObjectives.Visible = true;

                try
                {
                    if (dgTargets.EditItemIndex == -1)
                    {
                        BindTargetsGrid();
                    }
                }
                catch (Exception ex)
                {
                    ShowMessage("Error in dgTargets_Load(): " + ex.Message);
                }
            }
            else
            {
                lbtnShowObjectives.Visible = false;
            }

            #endregion

            #region Error label display control

            // Visibility is set last so that any message raised during loading is shown.
            ErrorLabel.Visible = (ErrorLabel.Text != "");

            #endregion
        }

        /// <summary>
        /// This function creates a data file for the first user using this WebPart with the DataPath. This is
        /// an admin only controlled property, which is set during web part installation.
        /// </summary>
        protected void CreateDataFile()
        {
            try
            {
                StreamWriter newFile = File.CreateText(WebPart.DataPath);

                // The file starts with only an empty root element, named like the
                // TargetsAndObjectives1 dataset type and carrying its namespace.
                newFile.WriteLine("<?xml version=\"1.0\" standalone=\"yes\" ?>");
                newFile.WriteLine("<TargetsAndObjectives1 xmlns=\"http://tempuri.org/TargetsAndObjectives1.xsd\">");
                newFile.WriteLine("</TargetsAndObjectives1>");
                newFile.Flush();
                newFile.Close();
            }
            catch (Exception)
            {
                ShowMessage("Error creating the data file specified in WebPart property " +
                            "\"Target And Objective Settings->DataPath\".  Please have your administrator check the directory permissions. (Perhaps the Web Part was not installed globally?) ");
            }
        }

        /// <summary>
        /// Recursively pinpoint a control in the Page control hierarchy.
        /// </summary>
        /// <param name="root">Root of internal control location.</param>
        /// <param name="controlId">Root control name.</param>
        /// <returns>Returns an Control instance, if the root note is not in the context return null.</returns>
        protected Control FindControlRecursive(Control root, string controlId)
        {
            // The search is depth-first pre-order, and the root itself is checked first.
            if (root.ID == controlId)
            {
                return root;
            }

            // Select is lazy and FirstOrDefault stops at the first non-null result, so the search
            // ends at the first match. It returns null when no control has that ID.
            return
                root.Controls.Cast<Control>().Select(ctl => FindControlRecursive(ctl, controlId)).FirstOrDefault(foundCtl => foundCtl != null);
        }

        /// <summary>
        /// Event will be fired when validate parent of achievement grid.
        /// </summary>
        /// <param name="args">Specific parameters.</param>
        /// <param name="sender">Object instance.</param>
        protected void ValidateListBox(object sender, ServerValidateEventArgs args)
        {
            // Any selected value passes, including 0; only an empty selection fails.
            args.IsValid = (ddlAchievementValue.SelectedIndex != -1);
        }

        #endregion
    }
}
