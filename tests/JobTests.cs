/*
 * Drives the add-in through its toolbar buttons, its IWorkItemControl calls and the hosted pane,
 * against the fresh sample server and model that AddInTest sets up for each test. Before a command
 * runs, steps for the dialogs it opens are queued on Dialogs. Afterwards the recorded Captions
 * show which dialogs appeared and in what order, and the tests check the model's tagged values and
 * what TeamLink.theTeamLink reports. Every test shares that static TeamLink instance, so each one
 * relies on AddInTest clearing its settings around it and on test parallelization being off.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using System.Xml;
using EclipseTS;
using EclipseTS.Properties;
using Microsoft.TeamFoundation.WorkItemTracking.Controls;
using Vsip.EclipseIntegrate;
using Xunit;

namespace Tests
{
    /// <summary>
    /// Connect(null) opens the server with no project, which lets tests try commands in that
    /// half-connected state.
    /// </summary>
    public class ConnectionTests : AddInTest
    {
        [Fact]
        public void Init_RefusesNoRepositoryAndKeepsTheGivenOne()
        {
            // The constructor's Init(Model) returned "", so TeamLink must still hold Model after
            // the refused null call.
            Assert.Equal("Repository required", Control.Init(null));
            Assert.Same(Model, TeamLink.theTeamLink.m_Repository);
        }

        [Fact]
        public void Connect_AsksForTheAddressOnceThenReconnectsToTheDefaultProject()
        {
            // With a default project already set, the scripted properties dialog only has to
            // supply the server path; setting DialogResult closes the modal form and returns
            // control to the click.
            TeamLink.theTeamLink.SetDefaultProject("Sample Project");
            Dialogs.Then<frmLinkProperties>(f =>
            {
                Get<TextBox>(f, "txtServer").Text = ServerPath;
                f.DialogResult = DialogResult.OK;
            });
            // PerformClick blocks inside the dialog's modal loop, and DialogScript's timer answers
            // the dialog from there.
            Tool("toolStripBtnConnect").PerformClick();
            Assert.True(Control.TLIsIsServerConnected());
            Assert.Equal("Sample Project", TeamLink.theTeamLink.ProjectName);
            Assert.True(Tool("toolStripBtnDisconnect").Enabled);

            Tool("toolStripBtnDisconnect").PerformClick();
            Assert.False(Control.TLIsIsServerConnected());
            Assert.False(TeamLink.theTeamLink.IsProjectConnected());
            Assert.True(Tool("toolStripBtnConnect").Enabled);

            // This second connect must open the default project without asking: one caption in all
            // means only the first click showed a dialog.
            Tool("toolStripBtnConnect").PerformClick();
            Assert.True(TeamLink.theTeamLink.IsProjectConnected());
            Assert.Single(Dialogs.Captions);
        }

        [Fact]
        public void Connect_UnreachableServerIsReportedAndNotKept()
        {
            // The steps are used in order of appearance: the first click's dialog gets a path that
            // doesn't exist, the error box is OK'd, and the third step cancels the dialog the
            // second click opens. Dispose fails if any step is left unused.
            Dialogs.Then<frmLinkProperties>(f =>
            {
                Get<TextBox>(f, "txtServer").Text = ServerPath + ".missing";
                f.DialogResult = DialogResult.OK;
            }).Press(DialogResult.OK).Then<frmLinkProperties>(f => f.DialogResult = DialogResult.Cancel);
            Tool("toolStripBtnConnect").PerformClick();
            Assert.False(Control.TLIsIsServerConnected());
            Assert.False(Tool("toolStripBtnDisconnect").Enabled);
            Assert.Equal(Resources.TFS_CONNECTION_ERROR_TITLE, Dialogs.Captions[1]);

            // The address that failed is not kept, so the next Connect asks again.
            Tool("toolStripBtnConnect").PerformClick();
            // Captions are the first dialog, the error box and the dialog from the second click; a
            // fourth would mean the first click had asked again.
            Assert.Equal(3, Dialogs.Captions.Count);
        }

        [Fact]
        public void Properties_OpensThePickedProjectAndKeepsItAsDefault()
        {
            Connect(null);
            Assert.False(TeamLink.theTeamLink.IsProjectConnected());
            // The step checks that the dialog comes prefilled with the server path and lists only
            // the sample project, then ticks the default box before OK.
            Dialogs.Then<frmLinkProperties>(f =>
            {
                Assert.Equal(ServerPath, f.GetTFSServerURL());
                Assert.Equal(new[] { "Sample Project" }, Get<ComboBox>(f, "cbProjects").Items.Cast<string>());
                Get<CheckBox>(f, "chkDefault").Checked = true;
                f.DialogResult = DialogResult.OK;
            });
            Tool("toolStripBtnProperties").PerformClick();
            Assert.Equal("Sample Project", TeamLink.theTeamLink.ProjectName);

            // Connect with no arguments reopens the project only if the ticked box stored it as
            // the default.
            TeamLink.theTeamLink.Disconnect();
            TeamLink.theTeamLink.Connect();
            Assert.Equal("Sample Project", TeamLink.theTeamLink.ProjectName);
        }

        [Fact]
        public void CommandsWithoutAProjectSayConnectFirst()
        {
            Connect(null);
            // One OK press per command below, since each is expected to show a single
            // not-connected box; Dispose fails if the count doesn't match.
            for (int i = 0; i < 5; i++)
            {
                Dialogs.Press(DialogResult.OK);
            }
            Control.ImportRequirements(4);
            Control.ManageLinkedQueries(4);
            Control.SynchronizePackageWI(2);
            Control.SynchronizeElementWI(10);
            Control.MapWorkItemsFields();
            Assert.Equal(Enumerable.Repeat(Resources.TFS_NOT_CONNECTED, 5), Dialogs.Captions);
            // Nothing reached the model: element 10 keeps its name and package 4 stays empty.
            Assert.Equal("Login", Model.GetElementByID(10).Name);
            Assert.Empty(Model.GetPackageByID(4).Elements.Cast<object>());
        }
    }

    public class WorkItemTests : AddInTest
    {
        [Fact]
        public void PickingANode_ShowsItsLinkedItems_AndPickingARowOpensIt()
        {
            Connect();
            // The test expects element 10 in the sample model to be linked to item 1 already, so
            // showing it opens item 1 in the form.
            Control.ContrlDisplayWorkItems(10, ElementNode);
            Assert.Equal(1, ItemForm.Item.Id);

            EA.Element ele = Model.GetElementByID(11);
            // Links under both tag names are expected to count, giving rows for items 2 and 3 in
            // that order.
            AddTag(ele, WorkItemControl.TagName, "2");
            AddTag(ele, "teamsystemworkorder", "3");
            Control.ContrlDisplayWorkItems(11, ElementNode);
            Assert.Equal(new[] { 2, 3 }, Grid.WorkItemCollection.Cast<Microsoft.TeamFoundation.WorkItemTracking.Client.WorkItem>().Select(w => w.Id));
            // Moving the current cell to the second row switches the form to that row's item.
            Grid.CurrentCell = Grid.Rows[1].Cells[0];
            Assert.Equal(3, ItemForm.Item.Id);

            // Links only to items the server doesn't have give no row and no item.
            AddTag(Model.GetElementByID(12), WorkItemControl.TagName, "99");
            Control.ContrlDisplayWorkItems(12, ElementNode);
            Assert.Equal(0, Grid.WorkItemCollection.Count);
            // A null Item shows the form is emptied rather than left on item 3.
            Assert.Null(ItemForm.Item);

            // A package node with no links gives the same empty state.
            Control.ContrlDisplayWorkItems(2, PackageNode);
            Assert.Equal(0, Grid.WorkItemCollection.Count);
            Assert.Null(ItemForm.Item);
        }

        [Fact]
        public void NewItem_OfTheChosenType_IsRefusedWhileInvalid_ThenLinkedOnSave()
        {
            Connect();
            Control.ContrlDisplayWorkItems(11, ElementNode);
            ToolStripSplitButton btnNew = (ToolStripSplitButton)Tool("toolStripBtnNew");
            // The drop-down is opened first, then its Task entry clicked, as a user would.
            btnNew.ShowDropDown();
            btnNew.DropDownItems.Cast<ToolStripItem>().Single(i => i.Text == "Task").PerformClick();
            Assert.Equal("Task", ItemForm.Item.Type.Name);
            Assert.True(Control.IsDirty());

            // Saving with an empty title shows one box captioned from the control's own resource
            // manager, shows the information bar naming Title, and adds no link.
            Dialogs.Press(DialogResult.OK);
            Tool("toolStripBtnSave").PerformClick();
            Assert.Equal(new[] { Get<System.Resources.ResourceManager>(Window, "m_rm").GetString("INVALID_WORK_ITEMS_HEADING") }, Dialogs.Captions);
            WorkItemInformationBar bar = Get<WorkItemInformationBar>(Window, "workItemInformationBar1");
            Assert.True(bar.Visible);
            Assert.Contains("Title", bar.Text);
            Assert.Empty(Tags(11));

            // Once valid, the save creates item 8 on the sample server and links it to element 11.
            ItemForm.Item.Title = "Write the release notes";
            Tool("toolStripBtnSave").PerformClick();
            Assert.Equal(new[] { "8" }, Tags(11));
            Assert.False(Control.IsDirty());
            Assert.Equal("Write the release notes", TeamLink.theTeamLink.GetWorkItem(8).Title);

            // A second save writes to the same item 8.
            ItemForm.Item.Title = "Write the release notes for 2.0";
            Tool("toolStripBtnSave").PerformClick();
            Assert.Equal("Write the release notes for 2.0", TeamLink.theTeamLink.GetWorkItem(8).Title);
        }

        [Fact]
        public void EditedItem_ShowsAnInvalidField_AndIsSavedToTheServer()
        {
            Connect();
            Control.ContrlDisplayWorkItems(10, ElementNode);
            WorkItemInformationBar bar = Get<WorkItemInformationBar>(Window, "workItemInformationBar1");
            // The information bar reacts to the edit at once, before any save.
            ItemForm.Item.Title = "";
            Assert.True(bar.Visible);
            Assert.Contains("Title", bar.Text);
            Assert.True(Control.IsDirty());

            // Saving from the prompt fails while the field is invalid.
            Dialogs.Press(DialogResult.Yes).Press(DialogResult.OK);
            // Yes answers the save prompt and OK the invalid-item box that follows; the failed
            // save makes PromptForSave return false.
            Assert.False(Control.PromptForSave());

            // A valid title hides the bar, and SaveWorkItems writes to item 1 on the server.
            ItemForm.Item.Title = "User signs in";
            Assert.False(bar.Visible);
            Assert.True(Control.SaveWorkItems());
            Assert.False(Control.IsDirty());
            Assert.Equal("User signs in", TeamLink.theTeamLink.GetWorkItem(1).Title);
        }

        [Fact]
        public void Link_AddsEachValidNewId()
        {
            Connect();
            Control.ContrlDisplayWorkItems(10, ElementNode);
            // The first click, with no ids entered, is expected to leave the dialog open, since
            // the same step goes on to fill the box and click again. One message box follows,
            // answered by Press.
            Dialogs.Then<LinkWorkItem2Ea>(f =>
            {
                Get<Button>(f, "button2").PerformClick();
                Get<TextBox>(f, "txtIds").Text = "1;2;abc;0;99; 3";
                Get<Button>(f, "button2").PerformClick();
            }).Press(DialogResult.OK);
            Tool("toolStripBtnLink").PerformClick();
            Assert.Equal(2, Dialogs.Captions.Count);
            // Of "1;2;abc;0;99; 3": 1 is already linked and not added twice, abc isn't a number, 0
            // and 99 have no item, and " 3" is stored with its space.
            Assert.Equal(new[] { "1", "2", " 3" }, Tags(10));
            Assert.Equal(3, Grid.WorkItemCollection.Count);
        }

        [Fact]
        public void Unlink_RemovesThePickedLinksOnly()
        {
            // Element 10 ends up with an unrelated tag plus links to 1, 99, 2 and 3. The dialog is
            // expected to list only 1, 2 and 3, since 99 has no item.
            Connect();
            EA.Element ele = Model.GetElementByID(10);
            AddTag(ele, "Owner", "alice");
            AddTag(ele, WorkItemControl.TagName, "99");
            AddTag(ele, WorkItemControl.TagName, "2");
            AddTag(ele, WorkItemControl.TagName, "3");
            Control.ContrlDisplayWorkItems(10, ElementNode);
            Dialogs.Then<WorkItemSelect>(f =>
            {
                CheckedListBox list = Get<CheckedListBox>(f, "lbWorkItems");
                Assert.Equal(3, list.Items.Count);
                // OK with nothing ticked is expected to keep the dialog open; ticking rows 0 and 2
                // then unlinks items 1 and 3.
                Get<Button>(f, "btOk").PerformClick();
                list.SetItemChecked(0, true);
                list.SetItemChecked(2, true);
                Get<Button>(f, "btOk").PerformClick();
            }).Press(DialogResult.OK);
            Tool("toolStripBtnUnlink").PerformClick();
            // The link to an item the server doesn't have shows no row, and stays.
            Assert.Equal(new[] { "Owner", WorkItemControl.TagName, WorkItemControl.TagName }, ele.TaggedValues.Cast<EA.TaggedValue>().Select(t => t.Name));
            Assert.Equal(new[] { "99", "2" }, Tags(10));

            // A single link goes without asking.
            ele.TaggedValues.Delete(1);
            Tool("toolStripBtnUnlink").PerformClick();
            Assert.Empty(Tags(10));
            // The second unlink added no caption: the selection dialog and one box came from the
            // first.
            Assert.Equal(2, Dialogs.Captions.Count);
        }

        [Fact]
        public void Pane_PassesTheHostsCallsToTheControl()
        {
            Connect();
            // GetView returns the pane the base class created.
            Assert.Same(Pane, EAWorkItemView.GetView());
            Pane.SetId(12, ElementNode);
            Pane.CreateNewItem("Bug");
            Assert.True(Pane.IsEditMode);
            Assert.True(Pane.IsDirty());
            Window.m_WorkItem.Title = "Audit log loses entries";
            // Answering No still makes PromptForSave return true, and the new Bug stays unsaved
            // until SaveWorkItems links it as item 8.
            Dialogs.Press(DialogResult.No);
            Assert.True(Pane.PromptForSave());
            Assert.True(Pane.SaveWorkItems());
            Assert.Equal(new[] { "8" }, Tags(12));
            Assert.False(Pane.IsEditMode);

            Pane.SetId(2, PackageNode);
            // Tags passed in directly are shown even though a package is selected.
            Pane.DisplayItems(Model.GetElementByID(10).TaggedValues.Cast<EA.TaggedValue>().ToList());
            Assert.Equal(1, ItemForm.Item.Id);
            Pane.EnableDisableToolbarBtns(false);
            Assert.False(Tool("toolStripBtnNew").Enabled);

            // The pane's and the control's resolvers leave a load by simple name to the runtime.
            Assert.Throws<System.IO.FileNotFoundException>(() => System.Reflection.Assembly.Load("NoSuchLibrary"));
        }
    }

    public class QueryTests : AddInTest
    {
        [Fact]
        public void Import_AddsTheQueriedItemsAndLinksTheQuery()
        {
            Connect();
            // The first OK with nothing ticked opens a box, answered by Press inside the dialog's
            // loop, whose caption becomes Captions[1].
            Dialogs.Then<TFSQuerySelect>(f =>
            {
                Get<Button>(f, "btnOK").PerformClick();
                ListView lv = Get<ListView>(f, "lvQueries");
                lv.Items.Cast<ListViewItem>().Single(i => i.Text == "All Requirements").Checked = true;
                // With the link box ticked, the package gets a query tag holding the query's id.
                f.chkLinkToPackage.Checked = true;
                Get<Button>(f, "btnOK").PerformClick();
            }).Press(DialogResult.OK);
            Control.ImportRequirements(4);
            Assert.Equal(Resources.TFS_NO_QUERY_SELECTED, Dialogs.Captions[1]);

            EA.Package pkg = Model.GetPackageByID(4);
            List<EA.Element> elements = pkg.Elements.Cast<EA.Element>().ToList();
            // Package 4 starts empty, so these are only the imported items, in query order, each
            // typed Requirement and carrying its item's state and priority.
            Assert.Equal(new[] { "User can log in", "Export report as PDF", "Password reset by e-mail" }, elements.Select(e => e.Name));
            Assert.All(elements, e => Assert.Equal("Requirement", e.Type));
            Assert.Equal(new[] { "1" }, Tags(elements[0], WorkItemControl.TagName));
            Assert.Equal("Active", elements[0].Status);
            Assert.Equal("High", elements[0].Priority);
            Assert.Equal(new[] { AllRequirements }, Tags(pkg.Element, WorkItemControl.TagQuery));
        }

        [Fact]
        public void Import_FollowsTheSavedMapping_SkippingExcludedTypes()
        {
            Connect();
            // The mapping turns Requirements into functional UseCases, copies Title to the name
            // and Description to a tagged value, and excludes Bugs.
            Model.CustomCommand("CTeamServer", "SetTFSFieldMappings", "<XML>"
                + "<MappingConfig wi_type=\"Requirement\" ea_type=\"UseCase\" stereotype=\"functional\">"
                + "<Mapping field=\"Title\" ea=\"Name\" /><Mapping field=\"Description\" ea=\"[Tagged Value]\" /></MappingConfig>"
                + "<MappingConfig wi_type=\"Bug\" exclude=\"1\" /></XML>");
            Dialogs.Then<TFSQuerySelect>(f =>
            {
                Get<Button>(f, "btnSelectAll").PerformClick();
                Get<Button>(f, "btnOK").PerformClick();
            });
            Control.ImportRequirements(4);
            List<EA.Element> elements = Model.GetPackageByID(4).Elements.Cast<EA.Element>().ToList();
            // Only the three requirements appear, so no element was made for the excluded type.
            Assert.Equal(new[] { "User can log in", "Export report as PDF", "Password reset by e-mail" }, elements.Select(e => e.Name));
            Assert.All(elements, e => Assert.Equal("UseCase", e.Type));
            Assert.All(elements, e => Assert.Equal("functional", e.Stereotype));
            Assert.Equal(new[] { TeamLink.theTeamLink.GetWorkItem(1)["System.Description"] }, Tags(elements[0], "Description"));
            // Status stays empty because this mapping has no State entry; no query tag is added
            // because the link box was left unticked.
            Assert.Equal("", elements[0].Status);
            Assert.Empty(Tags(Model.GetPackageByID(4).Element, WorkItemControl.TagQuery));
        }

        [Fact]
        public void ManageLinkedQueries_KeepsExactlyTheTickedQueries()
        {
            Connect();
            EA.Element pkgElement = Model.GetPackageByID(2).Element;
            // Two copies of the same query tag, with an unrelated tag between them.
            AddTag(pkgElement, WorkItemControl.TagQuery, AllRequirements);
            AddTag(pkgElement, "Owner", "bob");
            AddTag(pkgElement, WorkItemControl.TagQuery, AllRequirements);
            Dialogs.Then<TFSQuerySelect>(f =>
            {
                // Linking to a package is not offered here, and the ticks start from the package's
                // stored queries.
                Assert.False(f.chkLinkToPackage.Enabled);
                Dictionary<string, ListViewItem> items = Get<ListView>(f, "lvQueries").Items.Cast<ListViewItem>().ToDictionary(i => i.Text);
                Assert.True(items["All Requirements"].Checked);
                Assert.False(items["Active Bugs"].Checked);
                items["All Requirements"].Checked = false;
                items["Active Bugs"].Checked = true;
                Get<Button>(f, "btnOK").PerformClick();
            });
            Control.ManageLinkedQueries(2);
            // Both old query tags go, the unrelated one stays first, and one tag for the newly
            // ticked query is added.
            Assert.Equal(new[] { "Owner", WorkItemControl.TagQuery }, pkgElement.TaggedValues.Cast<EA.TaggedValue>().Select(t => t.Name));
            Assert.Equal(new[] { ActiveBugs }, Tags(pkgElement, WorkItemControl.TagQuery));
        }

        [Fact]
        public void SynchronizePackage_UpdatesLinkedElementsAndAddsTheRest()
        {
            Connect();
            // With no linked query, the box titled TFS_NO_QUERY_TITLE is the only result.
            Dialogs.Press(DialogResult.OK);
            Control.SynchronizePackageWI(2);
            Assert.Equal(new[] { Resources.TFS_NO_QUERY_TITLE }, Dialogs.Captions);

            AddTag(Model.GetPackageByID(2).Element, WorkItemControl.TagQuery, AllRequirements);
            Control.SynchronizePackageWI(2);
            List<EA.Element> elements = Model.GetPackageByID(2).Elements.Cast<EA.Element>().ToList();
            // Element 10 keeps its id and is updated in place, 11 and 12 are kept, and the query's
            // two unlinked items are added at the end.
            Assert.Equal(new[] { "User can log in", "Reporting", "Audit trail", "Export report as PDF", "Password reset by e-mail" }, elements.Select(e => e.Name));
            Assert.Equal(10, elements[0].ElementID);
        }

        [Fact]
        public void SynchronizeElement_CopiesTheMappedFields()
        {
            Connect();
            // Each call shows an ELE_UPDATED_TITLE box, even the one for element 11, which has no
            // item and is left unchanged.
            Dialogs.Press(DialogResult.OK).Press(DialogResult.OK);
            Control.SynchronizeElementWI(10);
            EA.Element ele = Model.GetElementByID(10);
            Assert.Equal("User can log in", ele.Name);
            Assert.Equal("Active", ele.Status);
            Assert.Equal("High", ele.Priority);

            // An element with no work item is left as it is.
            Control.SynchronizeElementWI(11);
            Assert.Equal("Reporting", Model.GetElementByID(11).Name);
            Assert.Equal(new[] { Resources.ELE_UPDATED_TITLE, Resources.ELE_UPDATED_TITLE }, Dialogs.Captions);
        }

        [Fact]
        public void MapFields_SavesTheMappingThatSynchronizeThenUses()
        {
            Connect();
            // Clicking Map opens the attribute dialog as a second modal, answered by the second
            // step while the first step waits. OK is clicked after that.
            Dialogs.Then<MapWorkItemsFields>(f =>
            {
                Assert.Equal("Bug", Get<ComboBox>(f, "cbWorkItemTypes").Text);
                ListView lv = Get<ListView>(f, "lvMappedFields");
                lv.Items.Cast<ListViewItem>().Single(i => i.Text == "Title").Selected = true;
                Get<Button>(f, "btnMap").PerformClick();
                Get<Button>(f, "btnOK").PerformClick();
            }).Then<ConfigureAttributeMapping>(f =>
            {
                Assert.Equal("Title", f.Attribute);
                // The offered attributes are TeamLink's element fields plus the tagged-value
                // choice, in that order.
                Assert.Equal(TeamLink.theTeamLink.m_aryElementFields.Concat(new[] { "[Tagged Value]" }), f.lbEaProperties.Items.Cast<string>());
                f.lbEaProperties.SelectedItem = "Alias";
                f.AcceptButton.PerformClick();
            });
            Control.MapWorkItemsFields();
            XmlDocument doc = new XmlDocument();
            doc.LoadXml(Model.CustomCommand("CTeamServer", "GetTFSFieldMappings", ""));
            Assert.Equal("Alias", doc.SelectSingleNode("/XML/MappingConfig[@wi_type='Bug']/Mapping[@field='Title']/@ea").Value);

            EA.Element ele = Model.GetElementByID(20);
            AddTag(ele, WorkItemControl.TagName, "4");
            Dialogs.Press(DialogResult.OK);
            Control.SynchronizeElementWI(20);
            // The saved Bug mapping is expected to apply to item 4, writing its title to Alias and
            // leaving Name unchanged.
            Assert.Equal(TeamLink.theTeamLink.GetWorkItem(4).Title, ele.Alias);
            Assert.Equal("Session", ele.Name);
        }

        [Fact]
        public void MapFields_TypeSwitchesAndDefaults_KeepEachTypesOwnConfig()
        {
            Connect();
            Model.CustomCommand("CTeamServer", "SetTFSFieldMappings", "<XML>"
                + "<MappingConfig wi_type=\"Bug\" ea_type=\"Class\" stereotype=\"entity\" exclude=\"1\" />"
                + "<MappingConfig wi_type=\"Requirement\" ea_type=\"UseCase\"><Mapping field=\"Title\" ea=\"Name\" /></MappingConfig></XML>");
            Dialogs.Then<MapWorkItemsFields>(f =>
            {
                // Setting SelectedItem in code does not raise WinForms' SelectionChangeCommitted,
                // so pick calls the form's private handler itself.
                Action<string> pick = type =>
                {
                    Get<ComboBox>(f, "cbWorkItemTypes").SelectedItem = type;
                    f.GetType().GetMethod("cbWorkItemTypes_SelectionChangeCommitted", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).Invoke(f, new object[] { null, null });
                };
                // From the excluded Bug to Task, which has no config, and back.
                pick("Task");
                pick("Bug");
                pick("Requirement");
                // The stored mapping has no default section.
                Get<Button>(f, "btnDefaults").PerformClick();
                Get<Button>(f, "btnOK").PerformClick();
            });
            Control.MapWorkItemsFields();
            XmlDocument doc = new XmlDocument();
            doc.LoadXml(Model.CustomCommand("CTeamServer", "GetTFSFieldMappings", ""));
            // Bug stays excluded after the switches, Task gets its own config with an empty
            // stereotype, and Requirement takes the defaults, which map State to Status.
            Assert.Equal("1", doc.SelectSingleNode("/XML/MappingConfig[@wi_type='Bug']/@exclude").Value);
            Assert.Equal("", doc.SelectSingleNode("/XML/MappingConfig[@wi_type='Task']/@stereotype").Value);
            Assert.Equal("Status", doc.SelectSingleNode("/XML/MappingConfig[@wi_type='Requirement']/Mapping[@field='State']/@ea").Value);
            // A default section is written even though the stored mapping had none.
            Assert.NotNull(doc.SelectSingleNode("/XML/MappingConfig[@wi_type='ea_default_wi']"));
        }
    }
}
