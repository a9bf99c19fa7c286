/*
 * Runs the web part's jobs end to end against one shared running site. AdminSite is an xUnit class
 * fixture, so its site, with the admin flag on, starts once before the SiteTests run and stops
 * after them, and xUnit runs one class's tests one at a time, so they can share its files. Begin
 * rewrites the property store and deletes the data file before opening the page, so each test
 * starts from the licence state it names and no data, whatever earlier tests left. The helpers
 * chain page actions, each acting on the page the last one returned. The non-admin test starts a
 * site of its own.
 */
using System;
using System.IO;
using Xunit;

namespace Garvorix.WebParts.TargetAndObjectives.Tests
{
    public sealed class AdminSite : IDisposable
    {
        /// <summary>
        /// An empty extra store: only DataPath, so the part starts neither activated nor in trial.
        /// </summary>
        public readonly Site Site = new Site(string.Empty);

        public void Dispose()
        {
            Site.Dispose();
        }
    }

    /// <summary>
    /// The jobs of the web part, run through the started example site as a browser runs them. Each test
    /// begins behind the licence check by writing the web part's store itself.
    /// </summary>
    public sealed class SiteTests : IClassFixture<AdminSite>
    {
        private readonly Site _site;

        public SiteTests(AdminSite fixture)
        {
            _site = fixture.Site;
        }

        private WebPage Begin(string store)
        {
            // The part loads its store when each request initialises it, so the next request sees
            // exactly this state.
            File.WriteAllText(_site.StorePath, "DataPath=" + _site.DataPath + "\n" + store);
            File.Delete(_site.DataPath);
            return _site.Open();
        }

        private string Store
        {
            get { return File.ReadAllText(_site.StorePath); }
        }

        private WebPage AddObjective(WebPage page, string title)
        {
            return page.Follow("New objective").Set("txtNewObjTitle", title).Set("txtNewObjStatusNotes", "notes").Click("btnSubmitNewObj");
        }

        private WebPage AddTarget(WebPage page, string title, string deadline)
        {
            return page.Follow("New target").Set("txtNewTargetTitle", title).Set("txtNewTargetDeadline", deadline)
                .Set("ddlNewTargetStatus", "In Progress").Click("btnSubmitNewTarget");
        }

        private WebPage ActivatedWithATarget()
        {
            // IsActivated=1 skips the landing page; the deadline is month-first text.
            return AddTarget(AddObjective(Begin("IsActivated=1"), "Fitness").Follow("Targets"), "Run 10 km", "1/31/2027");
        }

        [Fact]
        public void LandingPageOffersTrialAndActivation()
        {
            WebPage page = Begin(string.Empty);

            Assert.True(page.Shows("btnTry"));
            Assert.True(page.Shows("txtRegCode"));
            Assert.False(page.Shows("pnlTargetAndObjectives"));
        }

        [Fact]
        public void TryIsRefusedByTheLicenceService()
        {
            WebPage page = Begin(string.Empty).Click("btnTry");

            // The licence service reports the trial as over, so the part stores IsExpired=1 and
            // shows the expiry row instead of the trial button.
            Assert.True(page.Shows("trTrialExpiry"));
            Assert.False(page.Shows("btnTry"));
            Assert.Contains("IsExpired=1", Store);
        }

        [Fact]
        public void ActivationNeedsACodeAndTheLicenceServiceRefusesIt()
        {
            // Without a code the prompt shows and no activation message row yet; with one, the
            // refusal shows in red with the failure message and is stored as IsActivated=2.
            WebPage page = Begin(string.Empty).Click("btnActivate");
            Assert.Contains("Please enter your registration code.", page.Text);
            Assert.False(page.Shows("trActivationMsg"));

            page = page.Set("txtRegCode", "ABCD-1234").Click("btnActivate");
            Assert.Contains("color:red", page.Html);
            Assert.Contains("Activation failed", page.Text);
            Assert.Contains("IsActivated=2", Store);
        }

        [Fact]
        public void InTrialTheWebPartShowsTheDaysLeftAndActivateMeReturnsToTheLandingPage()
        {
            // IsExpired=2 is the trial state, started ten days back; the page is expected to count
            // 19 days left and show the objectives grid.
            WebPage page = Begin("IsExpired=2\nInstalledDate=" + DateTime.Now.AddDays(-10).ToString("yyyy-MM-dd HH:mm:ss"));
            Assert.Contains("You have 19 days remaining", page.Text);
            Assert.True(page.Shows("dgObjectives"));

            // Activate me leaves the trial: IsExpired goes back to 0 and the landing page shows
            // with an empty code box.
            page = page.Follow("Activate me");
            Assert.True(page.Shows("btnTry"));
            Assert.Equal(string.Empty, page.Field("txtRegCode"));
            Assert.Contains("IsExpired=0", Store);
        }

        [Fact]
        public void ActivatedTheDataFileIsCreatedAndTheEmptyObjectivesGridShows()
        {
            WebPage page = Begin("IsActivated=1");

            // Begin deleted the file, so this request must have written a new one.
            Assert.True(File.Exists(_site.DataPath));
            Assert.Contains("There is no objective yet.", page.Text);
            Assert.False(page.Shows("btnTry"));
        }

        [Fact]
        public void ObjectivesAreAddedEditedAndDeleted()
        {
            WebPage page = AddObjective(AddObjective(Begin("IsActivated=1"), "Fitness"), "Reading");
            Assert.Contains("Fitness", page.Text);
            Assert.Contains("Reading", page.Text);

            // The second Edit link belongs to "Reading". The title with an ampersand reads back as
            // typed on the page, while the file holds it HTML-encoded once and escaped again by
            // XML as "&amp;amp;".
            page = page.Follow("Edit", 1).SetEnding("$txtTitle", "Books & more").Follow("Update");
            Assert.Contains("Books & more", page.Text);
            Assert.Contains("Books &amp;amp; more", File.ReadAllText(_site.DataPath));

            // Cancel discards the edit, so the typed text is never stored.
            page = page.Follow("Edit").SetEnding("$txtTitle", "Never saved").Follow("Cancel");
            Assert.DoesNotContain("Never saved", page.Text);

            page = page.Follow("Delete");
            Assert.DoesNotContain("Fitness", page.Text);
            Assert.Contains("Books & more", page.Text);
        }

        [Fact]
        public void SelectingAnObjectiveShowsItsTargetsAndTheLinkBack()
        {
            WebPage page = AddObjective(Begin("IsActivated=1"), "Fitness").Follow("Targets");
            Assert.Contains("There is no target for this objective yet.", page.Text);

            page = page.Follow("Back to objectives");
            Assert.True(page.Shows("dgObjectives"));
            Assert.False(page.Shows("dgTargets"));
        }

        [Fact]
        public void TargetsAreAddedEditedAndDeleted()
        {
            WebPage page = ActivatedWithATarget();
            Assert.Contains("Run 10 km", page.Text);
            Assert.Contains("In Progress", page.Text);
            // Expects the short date form of the test's culture, so the site must format dates
            // with the same one.
            Assert.Contains(new DateTime(2027, 1, 31).ToString("d"), page.Text);

            page = page.Follow("Edit").SetEnding("$txtTitle", "Run 20 km").SetEnding("$ddlStatus", "Completed")
                .SetEnding("$tbxEditDeadline", "2/28/2027").Follow("Update");
            Assert.Contains("Run 20 km", page.Text);
            Assert.Contains("Completed", page.Text);
            Assert.Contains(new DateTime(2027, 2, 28).ToString("d"), page.Text);

            page = page.Follow("Edit").SetEnding("$txtTitle", "Never saved").Follow("Cancel");
            Assert.DoesNotContain("Never saved", page.Text);

            page = page.Follow("Delete");
            Assert.Contains("There is no target for this objective yet.", page.Text);
        }

        [Fact]
        public void ADeadlineThatIsNotADateShowsTheErrorAndThePageStaysUp()
        {
            // "someday" is no date, so adding fails; the error label names the click handler and
            // the targets grid still renders.
            WebPage page = AddTarget(AddObjective(Begin("IsActivated=1"), "Fitness").Follow("Targets"), "Run", "someday");

            Assert.True(page.Shows("ErrorLabel"));
            Assert.Contains("Error in btnSubmitNewTarget_Click()", page.Text);
            Assert.True(page.Shows("dgTargets"));
        }

        [Fact]
        public void TheCalendarFillsTheFieldThatCalledItAndCancelReturns()
        {
            WebPage page = AddObjective(Begin("IsActivated=1"), "Fitness").Follow("Targets").Follow("New target")
                .Click("btnNewTargetDeadline");
            // The calendar replaces the new-target panel instead of opening beside it.
            Assert.True(page.Shows("calDatePicker"));
            Assert.False(page.Shows("divNewTarget"));

            page = page.Choose("ddlMonthPicker", "3").Choose("ddlYearPicker", "2030");
            // Choosing month 3 and then year 2030 moves the calendar, whose caption shows March
            // 2030 in the year-month pattern.
            Assert.Contains(new DateTime(2030, 3, 1).ToString("Y"), page.Text);

            page = page.Follow("15");
            Assert.True(page.Shows("divNewTarget"));
            // A day link fills the field that opened the calendar, in short date form.
            Assert.Equal(new DateTime(2030, 3, 15).ToString("d"), page.Field("txtNewTargetDeadline"));

            page = page.Click("btnNewTargetDeadline").Click("btnCancelCalendar");
            Assert.True(page.Shows("divNewTarget"));
            Assert.False(page.Shows("calDatePicker"));

            // From the grid's edit row the calendar opens at the current month, so day 20 means
            // the 20th of this month.
            page = AddTarget(page.Click("btnCancelNewTarget"), "Swim", "1/1/2027").Follow("Edit").Click("dgTargets$ctl01$btnEditDeadline").Follow("20");
            Assert.Equal(new DateTime(DateTime.Today.Year, DateTime.Today.Month, 20).ToString("d"), page.Field("dgTargets$ctl01$tbxEditDeadline"));
        }

        [Fact]
        public void AchievementsAreAddedSelectedEditedAndDeleted()
        {
            // Posting with no value chosen gives the prompt and keeps the form open.
            WebPage page = ActivatedWithATarget().Follow("add").Set("txtAchievementDatestamp", "1/15/2027").Click("btnNewAchVal");
            Assert.Contains("Please choose a value.", page.Text);
            Assert.True(page.Shows("divNewOrEditAchVal"));

            page = page.Set("ddlAchievementValue", "40").Click("btnNewAchVal");
            Assert.Contains("40", page.Text);
            Assert.Contains("1/15/2027", page.Text);
            // With a record in place the target no longer shows its add link.
            Assert.False(page.Shows("lbtnAddAchVal"));

            page = page.Follow("Select");
            Assert.Equal("40", page.Field("ddlAchievementValue"));
            page = page.Set("ddlAchievementValue", "75").Click("btnNewAchievementDatestamp").Follow("10");
            Assert.Equal(new DateTime(DateTime.Today.Year, DateTime.Today.Month, 10).ToString("d"), page.Field("txtAchievementDatestamp"));
            page = page.Click("btnEditAchVal");
            Assert.Contains("75", page.Text);
            // Matches the old value as a whole cell text, since "40" alone could occur elsewhere
            // in the page, such as in option values.
            Assert.DoesNotContain(">40<", page.Html);

            page = page.Follow("Select").Click("btnCancelAchVal");
            Assert.True(page.Shows("dgTargets"));

            page = page.Follow("Select").Click("btnDeleteAchVal");
            Assert.Contains(">add</a>", page.Html);
        }

        [Fact]
        public void AUserWhoIsNotSiteAdminCanNeitherChangeObjectivesNorEditAchievements()
        {
            // A site of its own, since the fixture's runs as admin; disposing it stops the server.
            using (var site = new Site("IsActivated=1", false))
            {
                WebPage page = site.Open();
                Assert.False(page.Shows("lbtnNewObjective"));

                // Written directly because a non-admin can't add rows through the page: one
                // objective, target and record, each with ID 1 and linked by it.
                File.WriteAllText(site.DataPath,
                    "<TargetsAndObjectives1 xmlns=\"http://tempuri.org/TargetsAndObjectives1.xsd\">" +
                    "<Objective><ObjectiveID>1</ObjectiveID><Title>Fitness</Title></Objective>" +
                    "<Target><TargetID>1</TargetID><ObjectiveID>1</ObjectiveID><Title>Run</Title></Target>" +
                    "<AchievementRecord><AchievementID>1</AchievementID><AchTargID>1</AchTargID><AchievementValue>40</AchievementValue></AchievementRecord>" +
                    "</TargetsAndObjectives1>");
                page = site.Open();
                Assert.Contains("Fitness", page.Text);
                Assert.DoesNotContain(">Edit</a>", page.Html);
                Assert.DoesNotContain(">Delete</a>", page.Html);

                page = page.Follow("Targets").Follow("Select");
                // Selecting a record shows no edit form to a non-admin, and the targets grid
                // stays.
                Assert.False(page.Shows("divNewOrEditAchVal"));
                Assert.True(page.Shows("dgTargets"));
            }
        }
    }
}
