/*
 * Drives the app's project and task screens through the simulated device, then checks both what
 * each screen shows and what the server stores, read back with CallKwAsync calls. The constructor
 * signs in and opens the Project tile, so every test starts on the project list. Rows are found by
 * looking up a name among the texts of a view id and tapping that index. Several tests end by
 * asserting the exact alerts the device recorded. All tests belong to the App collection, so xUnit
 * runs them one at a time against one shared fixture.
 */
using System;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using AndroidStandIn;
using GarteVel.Droid;
using GarteVel.Droid.Activity;
using GarteVel.Helpers;
using GarteVel.LocalizeStrings;
using Newtonsoft.Json.Linq;
using Xunit;

namespace GarteVel.Tests
{
    /// <summary>
    /// Projects and tasks from the dashboard's Project tile, against the server replacement.
    /// They work on the seed's project "Warehouse Fit-out" (1400) and its tasks (1400-1410).
    /// </summary>
    [Collection("App")]
    public class ProjectsTests
    {
        /// <summary>
        /// Shared collection fixture; every server call in the tests, including Read and
        /// Attachments, goes through it.
        /// </summary>
        readonly AppFixture app;
        /// <summary>
        /// Folder for picked files, named with the process id so separate test processes don't
        /// write into the same folder.
        /// </summary>
        static readonly string Files = Path.Combine(Path.GetTempPath(), $"gartevel-projects-{Environment.ProcessId}");

        /// <summary>
        /// xUnit builds a new instance for each test, so this sign-in and navigation runs before
        /// every test.
        /// </summary>
        public ProjectsTests(AppFixture app)
        {
            this.app = app;
            app.Launch<LoginActivity>();
            app.SignIn();
            Assert.IsType<DashboardActivity>(Device.TopActivity);
            // The Project tile is found by the position of its label among the dashboard texts, so
            // the tap doesn't depend on tile order; the assert that follows catches a wrong
            // screen.
            Device.Tap("recyclerViewDashboard", Array.IndexOf(Screen.Texts("txtDashboard"), "Project"));
            Assert.IsType<ProjectsActivity>(Device.TopActivity);
        }

        #region Helpers

        /// <summary>A small file of the given kind (png, mp4, pdf) in the test's temp folder.</summary>
        static string File(string name)
        {
            // CreateDirectory does nothing when the folder exists, so calling File for several
            // names is fine.
            Directory.CreateDirectory(Files);
            var path = Path.Combine(Files, name);
            // Content is chosen only by extension: .png and .mp4 get fixed bytes, and every other
            // extension, .jpg included, gets the same short ASCII text. So torn.jpg in the message
            // test carries no picture bytes.
            var bytes = Path.GetExtension(name) == ".png" ? Convert.FromBase64String("iVBORw0KGgoAAAANSUhEUgAAAAgAAAAECAIAAAA8r+mnAAAAEUlEQVR4nGM4kWKEFTFQTwIAnxwrwdfiqY8AAAAASUVORK5CYII=")
                : Path.GetExtension(name) == ".mp4" ? new byte[] { 0, 0, 0, 0x18, (byte)'f', (byte)'t', (byte)'y', (byte)'p', (byte)'m', (byte)'p', (byte)'4', (byte)'2', 0, 0, 0, 0 }
                : System.Text.Encoding.ASCII.GetBytes("%PDF-1.4\n%%EOF\n");
            // WriteAllBytes overwrites, so reusing a name replaces the earlier file.
            System.IO.File.WriteAllBytes(path, bytes);
            return path;
        }

        /// <summary>The image the visible view with this id shows.</summary>
        static string Image(string id) =>
            Regex.Match(Device.Screen(), $@"^\s*{id}: \w+ image=(\S+)", RegexOptions.Multiline).Groups[1].Value;

        /// <summary>The task names the list shows (the trailing loading row left out).</summary>
        static string[] TaskNames() => Screen.Texts("txtTaskName").Where(n => n != "").ToArray();

        /// <summary>
        /// Works only while the project row is visible, for example not after a search that hides
        /// it.
        /// </summary>
        static void OpenProject(string name) => Device.Tap("lst_project", Array.IndexOf(Screen.Texts("txtProjectsName"), name));

        /// <summary>Opens the project's All tab and the task with this name.</summary>
        static void OpenTask(string name)
        {
            // Always goes through Warehouse Fit-out, so only tasks of project 1400 can be reached
            // this way.
            OpenProject("Warehouse Fit-out");
            // Tab 1 is the All tab; the default tab leaves some tasks out, as the listing test
            // shows for Install dock lights.
            Device.Tap("tabs", 1);
            Device.Tap("lstTask", Array.IndexOf(Screen.Texts("txtTaskName"), name));
            Assert.IsType<TaskDetailsActivity>(Device.TopActivity);
        }

        /// <summary>
        /// FirstOrDefault yields null when read returns no row, which the delete tests rely on;
        /// t.Result rethrows a failed call wrapped in an AggregateException.
        /// </summary>
        Task<JToken> Read(string model, int id, params string[] fields) =>
            app.CallKwAsync(model, "read", new JArray(id), new JArray(fields)).ContinueWith(t => t.Result.FirstOrDefault());

        /// <summary>
        /// Lists one task's attachments, filtered on res_model and res_id, with their names and
        /// base64 datas.
        /// </summary>
        Task<JToken> Attachments(int task) =>
            app.CallKwAsync("ir.attachment", "search_read", new JArray { new JArray("res_model", "=", "project.task"), new JArray("res_id", "=", task) }, new JArray("name", "datas"));

        /// <summary>
        /// Casts each element of a JSON id list to int, so [3, 5] becomes {3, 5}.
        /// </summary>
        static int[] Ids(JToken list) => list.Select(x => (int)x).ToArray();

        #endregion

        [Fact]
        public async Task ProjectsAreListedWithTheirTaskCountSearchedAndStarred()
        {
            // The expected label is built from the server count, so a count of 11 must show as "11
            // Tasks".
            var tasks = (int)await app.CallKwAsync("project.task", "search_count", new JArray { new JArray("project_id", "=", 1400) });
            var names = Screen.Texts("txtProjectsName");
            Assert.Contains("Warehouse Fit-out", names);
            Assert.Contains($"{tasks} Tasks", Screen.Texts("txtTask"));

            // Typed in lower case, so the assert also requires a case-insensitive match.
            Device.Type("search_view_edit", "fit-out");
            Assert.Equal(new[] { "Warehouse Fit-out" }, Screen.Texts("txtProjectsName"));
            // Clearing the search restores the full list before the star row is looked up.
            Device.Type("search_view_edit", "");

            // The row index is taken once and reused for both taps, which relies on a star toggle
            // not reordering the list.
            var row = Array.IndexOf(Screen.Texts("txtProjectsName"), "Showroom Lighting");
            Device.Tap("imgStar", row);
            Assert.True((bool)(await Read("project.project", 1401, "is_favorite"))["is_favorite"]);
            Device.Tap("imgStar", row);
            Assert.False((bool)(await Read("project.project", 1401, "is_favorite"))["is_favorite"]);
            Assert.Empty(Device.Alerts);
        }

        [Fact]
        public async Task CreatingAProjectAsksForItsNameAndLeaderThenStoresIt()
        {
            // The search text stays in place while the create screen is open; after saving, the
            // list shows only the new project, whose name matches it.
            Device.Type("search_view_edit", "loading");
            Device.Tap("fabProject");
            Assert.IsType<CreateProjectActivity>(Device.TopActivity);
            // The first save has nothing filled in; the positive button dismisses each validation
            // alert.
            Device.Tap("btn_create_project");
            Device.Button("positive");
            Device.Type("edt_projectname", "Loading Dock Extension");
            Device.Tap("btn_create_project");
            Device.Button("positive");
            // Two alerts come in this order: the missing-name one from the empty form, then the
            // missing-leader one once a name is typed; the format puts the field name on its own
            // line after "- ".
            Assert.Equal(new[] { string.Format(LocalizationResources.Global_CompulsoryField, "\n- " + LocalizationResources.Global_Projectname), LocalizationResources.SelectProjectLeader }, Device.Alerts);

            Device.Type("edt_desc", "Two more bays");
            Device.Tap("rlt_start_date");
            // The date is typed into the picker the tap opened, then confirmed with the positive
            // button.
            Device.Type("-", "2026-12-21");
            Device.Button("positive");
            Device.Tap("rlt_project_leader");
            // The leader is picked by name; the stored user_id checked below must be 6 for this
            // pick.
            Device.Tap("lstData", Array.IndexOf(Screen.Texts("txt_FollowerName"), "Marc Demo"));
            Assert.Equal(new[] { "Marc Demo" }, Screen.Texts("txt_project_leader_detail"));
            Device.Tap("btn_create_project");

            Assert.IsType<ProjectsActivity>(Device.TopActivity);
            Assert.Equal(new[] { "Loading Dock Extension" }, Screen.Texts("txtProjectsName"));
            var stored = await app.CallKwAsync("project.project", "search_read", new JArray { new JArray("name", "=", "Loading Dock Extension") }, new JArray("user_id", "date_start", "description"));
            // user_id is read back as an [id, name] pair, so [0] is the id.
            Assert.Equal(6, (int)stored.Single()["user_id"][0]);
            // The start date is stored as the same ISO string that was typed.
            Assert.Equal("2026-12-21", (string)stored.Single()["date_start"]);
            Assert.Equal("Two more bays", (string)stored.Single()["description"]);
        }

        [Fact]
        public async Task TasksAreListedMineAndAllSearchedFilteredByStatusAndStarred()
        {
            // The default tab must show Order shelving racks but not Install dock lights.
            OpenProject("Warehouse Fit-out");
            Assert.IsType<TaskActivity>(Device.TopActivity);
            Assert.Contains("Order shelving racks", TaskNames());
            Assert.DoesNotContain("Install dock lights", TaskNames());

            Device.Tap("tabs", 1);
            var all = TaskNames();
            Assert.Contains("Install dock lights", all);
            // The state circle follows kanban_state: done is the full circle, blocked the "to be improved" one.
            Assert.Equal("ic_state_circle", Screen.Texts("txtTaskName").Zip(Regex.Matches(Device.Screen(), @"imgState: \w+(?: image=(\S+))?").Select(m => m.Groups[1].Value))
                .First(x => x.First == "Paint the loading bay").Second);
            // Pairs each task name with the imgState view at the same position. The optional image
            // group gives an empty string for a state view without an image, so the positions stay
            // aligned.
            Assert.Equal("ic_state_circle_improved", Screen.Texts("txtTaskName").Zip(Regex.Matches(Device.Screen(), @"imgState: \w+(?: image=(\S+))?").Select(m => m.Groups[1].Value))
                .First(x => x.First == "Install dock lights").Second);

            // Each menu choice replaces the previous filter rather than adding to it: Completed
            // shows the done task, Future hides both the done and the blocked one, and Active
            // brings back the full All list.
            Device.Tap("filter_image_view");
            Device.Menu("mCompletedAsset");
            Assert.Contains("Paint the loading bay", TaskNames());
            Assert.DoesNotContain("Order shelving racks", TaskNames());
            Device.Tap("filter_image_view");
            Device.Menu("mFutureAssets");
            Assert.Contains("Order shelving racks", TaskNames());
            Assert.DoesNotContain("Paint the loading bay", TaskNames());
            Assert.DoesNotContain("Install dock lights", TaskNames());
            Device.Tap("filter_image_view");
            Device.Menu("mActiveAssets");
            // Compared after sorting, so a different row order under the Active filter doesn't
            // fail the test.
            Assert.Equal(all.OrderBy(n => n), TaskNames().OrderBy(n => n));

            // The cross icon opens the task search box.
            Device.Tap("search_cross_view");
            Device.Type("edSearchView", "bins");
            Assert.Equal(new[] { "Label the bins" }, TaskNames());
            // Starring must set priority "1" on the server and switch the star image; a second tap
            // must set "0".
            Device.Tap("imgStar", 0);
            Assert.Equal("1", (string)(await Read("project.task", 1405, "priority"))["priority"]);
            Assert.Equal("ic_star_selected", Image("imgStar"));
            Device.Tap("imgStar", 0);
            Assert.Equal("0", (string)(await Read("project.task", 1405, "priority"))["priority"]);
            Assert.Empty(Device.Alerts);
        }

        [Fact]
        public async Task CreatingATaskWithPhotosAsksForItsNameThenStoresTheTaskAndItsAttachments()
        {
            OpenProject("Warehouse Fit-out");
            Device.Tap("fabTask");
            Assert.IsType<CreateTaskActivity>(Device.TopActivity);
            // The create screen is prefilled with the project it was opened from.
            Assert.Equal(new[] { "Warehouse Fit-out" }, Screen.Texts("txt_project_name"));
            // Row 0 of selectImageRecycler is tapped for both photos, once to choose the gallery
            // and once the camera.
            Device.Tap("selectImageRecycler", 0);
            Device.Tap("txt_gallery");
            Device.Pick(File("door.png"));
            Device.Tap("selectImageRecycler", 0);
            Device.Tap("txt_camera");
            Device.Pick(File("frame.png"));
            // Each picked photo shows as one imgAttach view.
            Assert.Equal(2, Regex.Matches(Device.Screen(), "imgAttach:").Count);
            Device.Tap("btn_create_task");
            Device.Button("positive");
            // Only the name is compulsory here, while a project also needs a leader.
            Assert.Equal(new[] { string.Format(LocalizationResources.Global_CompulsoryField, "\n- " + LocalizationResources.Global_Name) }, Device.Alerts);

            Device.Type("edt_task_name", "Fit the fire doors");
            Device.Tap("btn_create_task");

            Assert.IsType<TaskActivity>(Device.TopActivity);
            Assert.Contains("Fit the fire doors", TaskNames());
            var task = (await app.CallKwAsync("project.task", "search_read", new JArray { new JArray("name", "=", "Fit the fire doors") }, new JArray("project_id", "stage_id", "user_id"))).Single();
            Assert.Equal(1400, (int)task["project_id"][0]);
            // stage_id is an [id, name] pair; a new task must land in the To Do stage.
            Assert.Equal("To Do", (string)task["stage_id"][1]);
            // The new task is assigned to the signed-in user.
            Assert.Equal(Settings.UserId, (int)task["user_id"][0]);
            var files = await Attachments((int)task["id"]);
            Assert.Equal(2, files.Count());
            // Order is gallery file, then camera photo: the gallery file keeps its name, and the
            // camera photo gets a generated GarteVel_<digits>.jpg name.
            Assert.Equal("door.png", (string)files[0]["name"]);
            Assert.Matches(@"^GarteVel_\d+\.jpg$", (string)files[1]["name"]);
            // Both photos are sent resized, as JPEGs.
            Assert.Equal(0xFF, Convert.FromBase64String((string)files[0]["datas"])[0]);
            // A first byte of 0xFF is the start of a JPEG stream, so even door.png must arrive
            // re-encoded.
            Assert.Equal(0xFF, Convert.FromBase64String((string)files[1]["datas"])[0]);
            // The one alert left is the compulsory-name alert raised before the name was typed.
            Assert.Single(Device.Alerts);
        }

        [Fact]
        public async Task EditingATaskFromItsScreenAndFromTheListStoresItsNameAndAttachments()
        {
            // The same task is edited twice: from the menu on its details screen, then from the
            // edit action on its list row.
            OpenTask("Check the sprinklers");
            Device.Tap("imgFilter");
            Device.Menu("Edit");
            Assert.IsType<CreateTaskActivity>(Device.TopActivity);
            Assert.Equal(new[] { "Check the sprinklers" }, Screen.Texts("edt_task_name"));
            Device.Type("edt_task_name", "Check the sprinkler heads");
            Device.Tap("selectImageRecycler", 0);
            Device.Tap("txt_gallery");
            Device.Pick(File("sprinkler.png"));
            Device.Tap("btn_create_task");

            Assert.IsType<TaskDetailsActivity>(Device.TopActivity);
            Assert.Equal(new[] { "Check the sprinkler heads" }, Screen.Texts("txtTaskName"));
            Assert.Equal("Check the sprinkler heads", (string)(await Read("project.task", 1409, "name"))["name"]);
            // Only the new picture may be listed, so the assert requires that task 1409 had no
            // attachments before.
            Assert.Equal(new[] { "sprinkler.png" }, (await Attachments(1409)).Select(f => (string)f["name"]));

            Device.Back();
            Device.Tap("txtEdit", Array.IndexOf(Screen.Texts("txtTaskName"), "Check the sprinkler heads"));
            Assert.IsType<CreateTaskActivity>(Device.TopActivity);
            Assert.Equal(new[] { "Check the sprinkler heads" }, Screen.Texts("edt_task_name"));
            // imgClose on row 0 removes the attachment already stored. After saving, the server
            // holds only valve.png, so a removal on the form deletes the attachment on save.
            Device.Tap("imgClose", 0);
            Device.Tap("selectImageRecycler", 0);
            Device.Tap("txt_gallery");
            Device.Pick(File("valve.png"));
            Device.Tap("btn_create_task");

            Assert.Equal(new[] { "valve.png" }, (await Attachments(1409)).Select(f => (string)f["name"]));
            Assert.Empty(Device.Alerts);
        }

        [Fact]
        public async Task DeletingATaskAsksFirstFromItsScreenAndFromTheListSwipe()
        {
            OpenTask("Fix the roller door");
            Device.Tap("imgFilter");
            Device.Menu("Delete");
            // The negative button cancels: the task must still exist and its screen stay open.
            Device.Button("negative");
            Assert.IsType<TaskDetailsActivity>(Device.TopActivity);
            Assert.NotNull(await Read("project.task", 1407, "name"));
            Device.Tap("imgFilter");
            Device.Menu("Delete");
            Device.Button("positive");

            Assert.IsType<TaskActivity>(Device.TopActivity);
            Assert.Null(await Read("project.task", 1407, "name"));
            Assert.DoesNotContain("Fix the roller door", TaskNames());

            Device.Tap("txtDelete", Array.IndexOf(Screen.Texts("txtTaskName"), "Tidy the yard"));
            Device.Button("positive");
            Assert.Null(await Read("project.task", 1408, "name"));
            Assert.DoesNotContain("Tidy the yard", TaskNames());
            // The confirmation is asked three times: cancelled once, then confirmed from the menu
            // and confirmed from the list.
            Assert.Equal(new[] { LocalizationResources.DeleteTaskAlert, LocalizationResources.DeleteTaskAlert, LocalizationResources.DeleteTaskAlert }, Device.Alerts);
        }

        [Fact]
        public void ATaskShowsItsDetailsTagsHistoryFollowersAttachmentCountAndSubtasks()
        {
            OpenTask("Order shelving racks");

            Assert.Equal(new[] { "Order shelving racks" }, Screen.Texts("txtTaskName"));
            Assert.Equal(new[] { "Administrator" }, Screen.Texts("txtAssignedName"));
            // The due date is shown as day-month-year.
            Assert.Equal(new[] { "20-05-2030" }, Screen.Texts("txtDueDateValue"));
            // Tags appear as chips in the screen dump.
            Assert.Contains("Chip \"Urgent\"", Device.Screen());
            Assert.Equal(new[] { "1" }, Screen.Texts("txtSubTasksValue"));
            Assert.Equal(new[] { "2" }, Screen.Texts("txtAttachmentsValue"));
            Assert.Contains("Racks ordered from the usual supplier.", Screen.Texts("txtAttachmentsDescription"));
            // Two followers: one avatar and "1" more.
            Assert.Equal(new[] { "1" }, Screen.Texts("txtFollowCount"));

            // The subtask row opens a task list that holds only the subtask, and that row opens
            // the subtask's details.
            Device.Tap("rltSubtasks");
            Assert.IsType<TaskActivity>(Device.TopActivity);
            Assert.Equal(new[] { "Measure the aisles" }, TaskNames());
            Device.Tap("lstTask", 0);
            Assert.IsType<TaskDetailsActivity>(Device.TopActivity);
            Assert.Equal(new[] { "Measure the aisles" }, Screen.Texts("txtTaskName"));
            Assert.Empty(Device.Alerts);
        }

        [Fact]
        public async Task MarkingATaskDoneAndFollowingItToggleOnTheServer()
        {
            // The unsubscribe runs before the task is opened, so the screen loads the follower set
            // left after it.
            await app.CallKwAsync("project.task", "message_unsubscribe", new JArray(1404), new JArray(8));
            OpenTask("Sweep the mezzanine");
            // right_normal is the not-done image and right_clear the done one.
            Assert.Equal("right_normal", Image("imgTaskDone"));

            Device.Tap("imgTaskDone");
            Assert.Equal("right_clear", Image("imgTaskDone"));
            var task = await Read("project.task", 1404, "kanban_state", "stage_id");
            Assert.Equal("done", (string)task["kanban_state"]);
            // After marking done, the assert also requires stage_id 1400.
            Assert.Equal(1400, (int)task["stage_id"][0]);
            Device.Tap("imgTaskDone");
            Assert.Equal("right_normal", Image("imgTaskDone"));
            Assert.Equal("normal", (string)(await Read("project.task", 1404, "kanban_state"))["kanban_state"]);

            // The partner id is read before toggling so that following again can be checked
            // against it.
            var partner = Settings.User.PartnerId;
            Device.Tap("imgFilter");
            // The menu item reads "Unfollow" while the user follows, so the first tap unfollows.
            Assert.Contains("Follow \"Unfollow\"", Device.Screen());
            Device.Menu("Follow");
            // After unfollowing the list must be empty, so the user was the only follower once the
            // unsubscribe above had run.
            Assert.Empty((await Read("project.task", 1404, "message_partner_ids"))["message_partner_ids"]);
            Assert.DoesNotContain("imgFollowProfile", Device.Screen());
            Device.Tap("imgFilter");
            Assert.Contains("Follow \"Follow\"", Device.Screen());
            Device.Menu("Follow");
            Assert.Contains(partner, Ids((await Read("project.task", 1404, "message_partner_ids"))["message_partner_ids"]));
            Assert.Contains("imgFollowProfile", Device.Screen());
            Assert.Empty(Device.Alerts);
        }

        [Fact]
        public async Task TaggingATaskPicksATagCreatedInTheTagList()
        {
            OpenTask("Label the bins");
            Device.Tap("imgFilter");
            Device.Menu("Tags");
            Assert.IsType<TagListActivity>(Device.TopActivity);
            // After imgSearchAdd and txtAdd the add form must show txtHeader before a name is
            // typed and added with a second txtAdd.
            Device.Tap("imgSearchAdd");
            Device.Tap("txtAdd");
            Assert.Contains("txtHeader", Device.Screen());
            Device.Type("edtName", "Signage");
            Device.Tap("txtAdd");
            // The new tag's id is read from the server so the stored tag_ids can be compared with
            // it.
            var tag = (int)(await app.CallKwAsync("project.tags", "search_read", new JArray { new JArray("name", "=", "Signage") }, new JArray("name"))).Single()["id"];

            // Chip labels are collected once from the screen dump. Their positions give the
            // indexes for the taps, here and in the second pass, which relies on the order not
            // changing.
            var chips = Regex.Matches(Device.Screen(), "Chip \"(.*?)\"").Select(m => m.Groups[1].Value).ToList();
            Device.Tap("-", chips.IndexOf("Signage"));
            Device.Tap("-", chips.IndexOf("Urgent"));
            // The stored set must then be exactly the new tag plus tag 1400, compared in sorted
            // order.
            Device.Tap("imgDone");

            Assert.IsType<TaskDetailsActivity>(Device.TopActivity);
            Assert.Contains("Chip \"Signage\"", Device.Screen());
            Assert.Equal(new[] { 1400, tag }.OrderBy(i => i), Ids((await Read("project.task", 1405, "tag_ids"))["tag_ids"]).OrderBy(i => i));

            // A tag dropped from the preselected ones stays dropped when the list is searched.
            Device.Tap("imgFilter");
            Device.Menu("Tags");
            // Signage is unselected before the search, and the search must not bring it back,
            // leaving only 1400.
            Device.Tap("-", chips.IndexOf("Signage"));
            Device.Type("editTxtSearch", "Urg");
            Device.Tap("imgDone");
            Assert.Equal(new[] { 1400 }, Ids((await Read("project.task", 1405, "tag_ids"))["tag_ids"]));
            Assert.Empty(Device.Alerts);
        }

        [Fact]
        public async Task ATasksAttachmentsOpenFullScreenPlayDownloadAndAreDeletedAfterAsking()
        {
            OpenTask("Wire the office");
            Assert.Equal(new[] { "3" }, Screen.Texts("txtAttachmentsValue"));
            Device.Tap("rltAttachments");
            Assert.IsType<AttachmentsActivity>(Device.TopActivity);

            // Row 0 is an image and opens the pager; txtDownload must add a download line to the
            // screen dump.
            Device.Tap("imgRadiusAttach", 0);
            Assert.IsType<ImageScalePagerActivity>(Device.TopActivity);
            Device.Tap("txtDownload");
            Assert.Contains("download: ", Device.Screen());
            Device.Back();
            // Row 2 is the video, played from a /web/image/1404 URL.
            Device.Tap("imgRadiusAttach", 2);
            Assert.IsType<PostVideoPlayerActivity>(Device.TopActivity);
            Assert.Contains("/web/image/1404?", Device.Screen());
            Device.Back();

            // Deleting row 1 first asks with the DeleteAttachmentValue text, then the positive
            // button confirms.
            Device.Tap("imgCancel", 1);
            Assert.Equal(new[] { Device.Resources.GetString(Resource.String.DeleteAttachmentValue) }, Device.Alerts);
            Device.Button("positive");
            // The remaining attachments must keep their order on the server and both still show.
            Assert.Equal(new[] { "socket-plan.png", "walkthrough.mp4" }, (await Attachments(1406)).Select(f => (string)f["name"]));
            Assert.Equal(2, Regex.Matches(Device.Screen(), "imgRadiusAttach:").Count);
            // The one image left opens alone, not in a pager that still holds the deleted one.
            Device.Tap("imgRadiusAttach", 0);
            // Checked by activity type: the pager would be ImageScalePagerActivity.
            Assert.IsType<FullScreenImageViewActivity>(Device.TopActivity);
        }

        [Fact]
        public async Task AMessageWithAPhotoAndAFileIsPostedOnATask()
        {
            OpenTask("Order pallets");
            // Send is disabled while nothing has been entered.
            Assert.Contains("imgSend: ImageView (disabled)", Device.Screen());
            // A gallery file that is no photo stops the send; sent again without it, the camera photo goes once.
            Device.Tap("imgCamera");
            // The camera photo is taken first, then torn.jpg is picked from the gallery.
            Device.Pick(File("crate.png"));
            Device.Tap("imgGallery");
            Device.Pick(File("torn.jpg"));
            Device.Tap("imgSend");
            // Text typed and cleared, or the gallery file removed, leaves the photo to send.
            Device.Type("edtWrite", "x");
            Device.Type("edtWrite", "");
            Assert.DoesNotContain("imgSend: ImageView (disabled)", Device.Screen());
            Device.Tap("imgGallery");
            // imgClose on row 0 of the gallery picker removes torn.jpg, and Back leaves the
            // picker.
            Device.Tap("imgClose", 0);
            Device.Back();
            Assert.DoesNotContain("imgSend: ImageView (disabled)", Device.Screen());
            Device.Type("edtWrite", "Forty pallets, delivered Friday");
            Device.Tap("imgGallery");
            Device.Pick(File("pallet.png"));
            Device.Tap("imgAttachment");
            Device.Pick(File("delivery.pdf"));
            // Each badge counts only its own kind, so the camera photo isn't in the gallery count.
            Assert.Equal(new[] { "1" }, Screen.Texts("txtBadgeGallery"));
            Assert.Equal(new[] { "1" }, Screen.Texts("txtBadgeAttachment"));
            Device.Tap("imgSend");

            Assert.Contains("Forty pallets, delivered Friday", Screen.Texts("txtAttachmentsDescription"));
            // Digits are stripped, so the generated camera name compares as GarteVel_.jpg. Order
            // is camera photo, gallery photo, file, and exactly three entries prove the first
            // photo was sent once.
            Assert.Equal(new[] { "GarteVel_.jpg", "pallet.png", "delivery.pdf" }, Screen.Texts("txtTitle").Where(t => t.Contains('.')).Select(t => Regex.Replace(t, @"\d+", "")));
            var message = (await app.CallKwAsync("mail.message", "search_read", new JArray { new JArray("model", "=", "project.task"), new JArray("res_id", "=", 1410), new JArray("body", "ilike", "Forty pallets") }, new JArray("attachment_ids"))).Single();
            var files = await app.CallKwAsync("ir.attachment", "read", message["attachment_ids"], new JArray("name", "res_id"));
            Assert.Equal(new[] { "GarteVel_.jpg", "pallet.png", "delivery.pdf" }, files.Select(f => Regex.Replace((string)f["name"], @"\d+", "")));
            // Every attachment must be tied to task 1410 through res_id.
            Assert.All(files, f => Assert.Equal(1410, (int)f["res_id"]));
            // The gallery badge must be gone after sending.
            Assert.Empty(Screen.Texts("txtBadgeGallery"));
            Assert.Empty(Device.Alerts);
        }

        [Fact]
        public async Task FollowersAreAddedFromASearchOrAsANewContactAndRemoved()
        {
            OpenTask("Order pallets");
            Device.Tap("rltFollow");
            Assert.Equal(new[] { "Administrator" }, Screen.Texts("txtFollowerName"));
            // Typed and cleared before the search answers: the late reply must not replace the followers.
            var shown = Screen.Texts("txtFollowerName");
            // Sets and clears the search text in one step on the UI thread, so no search reply can
            // arrive in between. The dialog is reached through its fragment tag "dialog".
            Device.Do(() => { var box = ((Android.Support.V4.App.FragmentActivity)Device.TopActivity).SupportFragmentManager.FindFragmentByTag("dialog").View.FindViewById<Android.Widget.EditText>(Resource.Id.edtSearch); box.Text = "Brandon"; box.Text = ""; });
            Assert.Equal(shown, Screen.Texts("txtFollowerName"));

            Device.Type("edtSearch", "Brandon");
            // The follower is picked from the search results by name.
            Device.Tap("lstTaskFollowers", Array.IndexOf(Screen.Texts("txtFollowerName"), "Brandon Freeman"));
            Assert.Equal(new[] { "Administrator", "Brandon Freeman" }, Screen.Texts("txtFollowerName"));

            Device.Tap("rltAdd");
            Device.Type("edtName", "Ravi Shah");
            // An incomplete address must be refused with the InvalidEmail alert, and the contact
            // form stays open for a corrected one.
            Device.Type("edtEmail", "ravi@");
            Device.Tap("txtDone");
            Device.Button("positive");
            Assert.Equal(new[] { LocalizationResources.InvalidEmail }, Device.Alerts);
            Device.Type("edtEmail", "ravi@shah.example");
            Device.Tap("txtDone");
            Assert.Equal(new[] { "Administrator", "Brandon Freeman", "Ravi Shah" }, Screen.Texts("txtFollowerName"));
            var ravi = (int)(await app.CallKwAsync("res.partner", "search_read", new JArray { new JArray("name", "=", "Ravi Shah") }, new JArray("name"))).Single()["id"];
            // Compared in order, so the server must list the followers as they were added: the
            // user's partner, the search pick, then the new contact.
            Assert.Equal(new[] { Settings.User.PartnerId, 5, ravi }, Ids((await Read("project.task", 1410, "message_partner_ids"))["message_partner_ids"]));

            // Removing row 1 takes the search pick off on the server at once, before txtSave is
            // tapped.
            Device.Tap("imgCancel", 1);
            Assert.Equal(new[] { "Administrator", "Ravi Shah" }, Screen.Texts("txtFollowerName"));
            Assert.Equal(new[] { Settings.User.PartnerId, ravi }, Ids((await Read("project.task", 1410, "message_partner_ids"))["message_partner_ids"]));
            Device.Tap("txtSave");
            // Two followers remain, shown as one avatar and a count of 1.
            Assert.Equal(new[] { "1" }, Screen.Texts("txtFollowCount"));
        }

        [Fact]
        public async Task OfflineTheListKeepsItsTasksAndAServerRefusalIsShown()
        {
            OpenTask("Paint the loading bay");
            try
            {
                // The network is switched off inside the try, so finally restores it even when an
                // assert fails; later tests in the collection need it.
                Device.SetNetwork(false);
                Device.Tap("imgTaskDone");
                // The done image must change at once while offline, and the task must stay in the
                // list.
                Assert.Equal("right_clear", Image("imgTaskDone"));
                Device.Back();
                Assert.Contains("Paint the loading bay", TaskNames());
            }
            finally
            {
                Device.SetNetwork(true);
            }
            // Once the network is back, the change must have reached the server as done.
            Assert.Equal("done", (string)(await Read("project.task", 1401, "kanban_state"))["kanban_state"]);

            // Another user deletes the task while it is open here.
            var task = (int)await app.CallKwAsync("project.task", "create", new JObject { ["name"] = "Order the forklift", ["project_id"] = 1400, ["user_id"] = Settings.UserId });
            // The refresh makes the task created on the server appear in the list.
            Device.Tap("swipeRefreshLayout1");
            Device.Tap("lstTask", Array.IndexOf(Screen.Texts("txtTaskName"), "Order the forklift"));
            await app.CallKwAsync("project.task", "unlink", new JArray(task));
            Device.Tap("imgTaskDone");
            // The server's error text, which names the model and id, must be the only alert; id
            // 1411, for example, gives "(project.task, 1411)".
            Assert.Equal(new[] { $"Record does not exist or has been deleted. (project.task, {task})" }, Device.Alerts);
        }
    }
}
