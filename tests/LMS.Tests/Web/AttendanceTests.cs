/*
 * Drives the attendance pages and the device API over HTTP through the shared web fixture,
 * checking rendered HTML and JSON replies. Each test signs in, creates its own class, students or
 * employees with an "I10" prefix so its names stay distinct from other tests' data, then posts
 * forms the way a browser would and reads the page it is sent on to. A device must be added before
 * the API can be used: DeviceKeyAsync scrapes its key from the devices page, and ApiAsync sends
 * that key in the X-Device-Key header. Sheets and reports are driven with yesterday's date, which
 * passes the sheet's refusal of future dates.
 */
using System.Net;
using System.Net.Http.Json;
using System.Text.Json;
using System.Text.RegularExpressions;
using Xunit;

namespace LMS.Tests.Web;

/// <summary>Attendance: daily sheets, scanning, devices and cards, the device API and the reports.</summary>
[Collection("web")]
public sealed class AttendanceTests(WebApp web)
{
    /// <summary>
    /// Yesterday as yyyy-MM-dd, computed once when the class is first used; even if a run crosses
    /// midnight it is still a past day, so saves are not refused as future.
    /// </summary>
    private static readonly string Day = DateTime.Today.AddDays(-1).ToString("yyyy-MM-dd");

    /// <summary>
    /// Finds the key shown for the named device: the pattern anchors on the name inside a semibold
    /// element, lazily skips across lines to the first user-select-all element, and captures
    /// exactly 40 lowercase hex digits. If the device is not listed the group is unmatched and an
    /// empty string comes back.
    /// </summary>
    private static async Task<string> DeviceKeyAsync(HttpClient c, string name)
    {
        var html = await c.GetStringAsync("/Admin/Attendance/Devices");
        // Regex.Escape keeps characters in the device name literal, and the (?s:...) group lets
        // the lazy gap run over line breaks.
        return Regex.Match(html, "fw-semibold\">" + Regex.Escape(name) + "\\s(?s:.*?)user-select-all[^\"]*\">([0-9a-f]{40})<").Groups[1].Value;
    }

    /// <summary>
    /// Calls the device API on a client from web.Client() rather than the signed-in one, so the key
    /// header is the only credential; with no body the request is a GET, otherwise a POST carrying
    /// the body as JSON.
    /// </summary>
    private Task<HttpResponseMessage> ApiAsync(string key, string method, object? body = null)
    {
        var m = new HttpRequestMessage(body is null ? HttpMethod.Get : HttpMethod.Post, "/api/attendance/" + method);
        m.Headers.Add("X-Device-Key", key);
        if (body is not null) m.Content = JsonContent.Create(body);
        return web.Client().SendAsync(m);
    }

    [Fact]
    public async Task Students_sheet_marks_a_class_with_every_status_and_refuses_a_future_date()
    {
        var c = await web.SignedInAsync();
        var cls = await WebApp.CreateClassAsync(c, "I10 Sheet");
        var ann = await WebApp.CreateStudentAsync(c, cls, "I10 Ann Sheet", "I10-SH1");
        var bob = await WebApp.CreateStudentAsync(c, cls, "I10 Bob Sheet", "I10-SH2");

        // The sheet for a class and date must list the students and offer a radio value for each
        // of the six statuses.
        var sheet = await c.GetStringAsync($"/Admin/Attendance/Students?classId={cls}&date={Day}");
        Assert.Contains("I10 Bob Sheet", sheet);
        foreach (var status in new[] { "Present", "Absent", "Leave", "Late", "HalfDay", "NotMarked" })
            Assert.Contains($"value=\"{status}\"", sheet);

        // Marks are posted as indexed list fields (marks[0], marks[1]); the note on the first row
        // and the HalfDay status on the second must both survive the save.
        var saved = await WebApp.PostAndFollowAsync(c, "/Admin/Attendance/Students", new()
        {
            ["date"] = Day, ["classId"] = cls.ToString(),
            ["marks[0].Id"] = ann.ToString(), ["marks[0].Status"] = "Absent", ["marks[0].Note"] = "I10 fever",
            ["marks[1].Id"] = bob.ToString(), ["marks[1].Status"] = "HalfDay",
        });
        Assert.Contains("Attendance saved for 2 student(s)", saved);
        // The redirected page is the same sheet, now flagged as already marked and showing the
        // stored note and status.
        Assert.Contains("Already marked", saved);
        Assert.Contains("value=\"I10 fever\"", saved);
        Assert.Contains("value=\"HalfDay\" checked", saved);
        // The bare attendance route redirects to the students sheet; the target is read from the
        // Location header of the unfollowed response.
        Assert.Equal("/Admin/Attendance/Students", (await c.GetAsync("/Admin/Attendance")).Headers.Location!.OriginalString);

        // A date two days after today is rejected with a message instead of being saved.
        var future = await WebApp.PostAndFollowAsync(c, "/Admin/Attendance/Students", new()
        {
            ["date"] = DateTime.Today.AddDays(2).ToString("yyyy-MM-dd"), ["classId"] = cls.ToString(),
            ["marks[0].Id"] = ann.ToString(), ["marks[0].Status"] = "Present",
        });
        Assert.Contains("cannot be marked for a future date", future);
    }

    [Fact]
    public async Task Employees_sheet_keeps_the_time_in_of_those_present()
    {
        var c = await web.SignedInAsync();
        var eve = await WebApp.CreateEmployeeAsync(c, "I10 Eve Staff", "I10-ES1");
        var fay = await WebApp.CreateEmployeeAsync(c, "I10 Fay Staff", "I10-ES2");
        // The employees sheet takes only a date, with no class filter.
        Assert.Contains("I10 Eve Staff", await c.GetStringAsync($"/Admin/Attendance/Employees?date={Day}"));

        var saved = await WebApp.PostAndFollowAsync(c, "/Admin/Attendance/Employees", new()
        {
            ["date"] = Day,
            ["marks[0].Id"] = eve.ToString(), ["marks[0].Status"] = "Present", ["marks[0].TimeIn"] = "07:45",
            ["marks[1].Id"] = fay.ToString(), ["marks[1].Status"] = "Leave", ["marks[1].TimeIn"] = "08:05",
        });
        Assert.Contains("Attendance saved for 2 employee(s)", saved);
        Assert.Contains("value=\"07:45\"", saved);
        Assert.DoesNotContain("value=\"08:05\"", saved);   // a time in is kept only for those present
    }

    /// <summary>
    /// Scanning a code punches in first and out on request; a code that matches no one is reported
    /// rather than failing the request.
    /// </summary>
    [Fact]
    public async Task Scan_punches_a_student_in_then_out_and_rejects_an_unknown_card()
    {
        var c = await web.SignedInAsync();
        var cls = await WebApp.CreateClassAsync(c, "I10 Scan");
        await WebApp.CreateStudentAsync(c, cls, "I10 Sam Scan", "I10-SC1");
        Assert.Contains("Scan attendance", await c.GetStringAsync("/Admin/Attendance/Scan"));

        // Posts a code and a direction to the punch endpoint and parses the JSON reply.
        async Task<JsonElement> Punch(string code, string direction) =>
            await (await WebApp.PostAsync(c, "/Admin/Attendance/Punch", new() { ["code"] = code, ["direction"] = direction }))
                .Content.ReadFromJsonAsync<JsonElement>();
        // An empty direction leaves the choice to the server, which gives In with a timeIn for
        // this student's first punch.
        var @in = await Punch("I10-SC1", "");
        Assert.True(@in.GetProperty("found").GetBoolean());
        Assert.Equal("I10 Sam Scan", @in.GetProperty("name").GetString());
        Assert.Equal("In", @in.GetProperty("direction").GetString());
        Assert.NotNull(@in.GetProperty("timeIn").GetString());
        // "out" forces an Out punch, which returns a timeOut.
        var @out = await Punch("I10-SC1", "out");
        Assert.Equal("Out", @out.GetProperty("direction").GetString());
        Assert.NotNull(@out.GetProperty("timeOut").GetString());

        // An unknown code comes back with found false and a message that repeats the code.
        var unknown = await Punch("I10-NOBODY", "in");
        Assert.False(unknown.GetProperty("found").GetBoolean());
        Assert.Contains("I10-NOBODY", unknown.GetProperty("message").GetString());
    }

    [Fact]
    public async Task Devices_are_added_disabled_and_removed_and_cards_assigned_once_and_punches_imported()
    {
        var c = await web.SignedInAsync();
        var cls = await WebApp.CreateClassAsync(c, "I10 Cards");
        var stu = await WebApp.CreateStudentAsync(c, cls, "I10 Cal Card", "I10-CD1");
        var emp = await WebApp.CreateEmployeeAsync(c, "I10 Cid Card", "I10-CE1");

        Assert.Contains("added", await WebApp.PostAndFollowAsync(c, "/Admin/Attendance/AddDevice", new() { ["name"] = "I10 Gate", ["location"] = "Front" }));
        var key = await DeviceKeyAsync(c, "I10 Gate");
        // The device's numeric id is taken from the first ToggleDevice link after its key on the
        // devices page.
        var id = Regex.Match(await c.GetStringAsync("/Admin/Attendance/Devices"), key + "(?s:.*?)/Admin/Attendance/ToggleDevice/(\\d+)").Groups[1].Value;
        Assert.Equal(HttpStatusCode.OK, (await ApiAsync(key, "ping")).StatusCode);
        // The first toggle disables the device so its key gets 401, the second enables it again,
        // and deleting it makes the key fail for good and drops it from the list.
        await WebApp.PostAsync(c, "/Admin/Attendance/ToggleDevice/" + id, []);
        Assert.Equal(HttpStatusCode.Unauthorized, (await ApiAsync(key, "ping")).StatusCode);
        await WebApp.PostAsync(c, "/Admin/Attendance/ToggleDevice/" + id, []);
        Assert.Equal(HttpStatusCode.OK, (await ApiAsync(key, "ping")).StatusCode);
        await WebApp.PostAsync(c, "/Admin/Attendance/DeleteDevice/" + id, []);
        Assert.Equal(HttpStatusCode.Unauthorized, (await ApiAsync(key, "ping")).StatusCode);
        Assert.DoesNotContain(key, await c.GetStringAsync("/Admin/Attendance/Devices"));

        // Assigning a free card number to a student succeeds; q is the search term the redirected
        // page uses to list matching people.
        Assert.Contains("Card I10C-1 assigned", await WebApp.PostAndFollowAsync(c, "/Admin/Attendance/SetCard",
            new() { ["kind"] = "student", ["id"] = stu.ToString(), ["cardNo"] = "I10C-1", ["q"] = "I10 C" }));
        // The same card number for a different person, even an employee rather than a student, is
        // refused, so card numbers are unique across both kinds.
        var taken = await WebApp.PostAndFollowAsync(c, "/Admin/Attendance/SetCard",
            new() { ["kind"] = "employee", ["id"] = emp.ToString(), ["cardNo"] = "I10C-1", ["q"] = "I10 C" });
        Assert.Contains("already assigned to someone else", taken);
        Assert.Contains("value=\"I10C-1\"", taken);   // the search lists the student with the card

        // The CSV has the header code,time,direction; its first line uses the card assigned above
        // and is applied, its second names no one and is skipped, giving 1 applied and 1 skipped.
        var imported = await WebApp.FollowAsync(c, await WebApp.PostFileAsync(c, "/Admin/Attendance/ImportPunches", [], "file", "punches.csv",
            System.Text.Encoding.UTF8.GetBytes($"code,time,direction\nI10C-1,{Day} 07:30,in\nI10-NOBODY,{Day} 07:31,in\n")));
        Assert.Contains("1 punch(es) applied, 1 line(s) skipped", imported);
    }

    [Fact]
    public async Task Device_api_takes_one_punch_or_a_batch_marks_late_after_the_grace_and_refuses_bad_keys()
    {
        var c = await web.SignedInAsync();
        await TimetableTests.SavePeriodsAsync(c);   // the late cut-off is the first period's start plus the grace
        var cls = await WebApp.CreateClassAsync(c, "I10 Api");
        await WebApp.CreateStudentAsync(c, cls, "I10 Ada Api", "I10-AP1");
        // The employee gets CardNo at creation so the single punch below can find them by card
        // number.
        await WebApp.CreateEmployeeAsync(c, "I10 Abe Api", "I10-AE1", new() { ["CardNo"] = "I10C-API" });
        await WebApp.PostAsync(c, "/Admin/Attendance/AddDevice", new() { ["name"] = "I10 Clock" });
        var key = await DeviceKeyAsync(c, "I10 Clock");

        // A ping with a valid key names the device that owns the key.
        var ping = await (await ApiAsync(key, "ping")).Content.ReadFromJsonAsync<JsonElement>();
        Assert.Equal("I10 Clock", ping.GetProperty("device").GetString());

        // A single JSON object is one punch, here keyed by cardno; at 23:59 it falls after the
        // cut-off set up above and is marked Late.
        var one = await (await ApiAsync(key, "punch", new { cardno = "I10C-API", time = Day + "T23:59:00", direction = "in" })).Content.ReadFromJsonAsync<JsonElement>();
        Assert.Equal("Late", one.GetProperty("results")[0].GetProperty("status").GetString());

        // A JSON array is a batch and each entry may name the person as id, userid or cardno. The
        // first entry keys the student by id one minute after midnight, before the cut-off, so it
        // is Present and In; the second has no identifier; the third names nobody known. Results
        // keep the order of the processed entries, so the unknown one is at index 1.
        var batch = await ApiAsync(key, "punch", new object[]
        {
            new { id = "I10-AP1", time = Day + "T00:01:00" }, new { time = Day + "T00:02:00" }, new { userid = "I10-NOBODY" },
        });
        var body = await batch.Content.ReadFromJsonAsync<JsonElement>();
        Assert.Equal(2, body.GetProperty("processed").GetInt32());   // the punch with no id is skipped
        var results = body.GetProperty("results");
        Assert.Equal("Present", results[0].GetProperty("status").GetString());
        Assert.Equal("In", results[0].GetProperty("direction").GetString());
        Assert.False(results[1].GetProperty("found").GetBoolean());
        Assert.Contains("I10 Clock", await c.GetStringAsync("/Admin/Attendance/Devices"));

        // A key that matches no device and a request with no key header both get 401.
        Assert.Equal(HttpStatusCode.Unauthorized, (await ApiAsync("I10-not-a-key", "punch", new { id = "I10-AP1" })).StatusCode);
        Assert.Equal(HttpStatusCode.Unauthorized, (await web.Client().GetAsync("/api/attendance/ping")).StatusCode);
    }

    [Fact]
    public async Task Reports_show_a_day_per_class_a_range_per_student_and_the_staff()
    {
        var c = await web.SignedInAsync();
        var cls = await WebApp.CreateClassAsync(c, "I10 Report");
        var ray = await WebApp.CreateStudentAsync(c, cls, "I10 Ray Report", "I10-RP1");
        var emp = await WebApp.CreateEmployeeAsync(c, "I10 Rex Report", "I10-RE1");
        // Marks the student Absent and the employee Late on the same day, the data the three
        // reports are then checked against.
        await WebApp.PostAsync(c, "/Admin/Attendance/Students", new()
            { ["date"] = Day, ["classId"] = cls.ToString(), ["marks[0].Id"] = ray.ToString(), ["marks[0].Status"] = "Absent" });
        await WebApp.PostAsync(c, "/Admin/Attendance/Employees", new()
            { ["date"] = Day, ["marks[0].Id"] = emp.ToString(), ["marks[0].Status"] = "Late" });

        var day = await c.GetStringAsync($"/Admin/Attendance/ClassReport?date={Day}");
        // The day report shows the class and then the student, with the registration no. as the
        // title attribute and the status after a middle dot.
        Assert.Matches("I10 Report(?s:.*?)title=\"I10-RP1\">I10 Ray Report · Absent", day);
        Assert.Contains("Staff", day);

        // Given a class and only an end date, the range report shows the Absent day as a red A;
        // with no class it asks for one.
        var range = await c.GetStringAsync($"/Admin/Attendance/StudentReport?classId={cls}&to={Day}");
        Assert.Matches("I10 Ray Report(?s:.*?)text-danger fw-semibold\">A<", range);
        Assert.Contains("Choose a class", await c.GetStringAsync("/Admin/Attendance/StudentReport"));
        // The staff report filters by name through q, and the Late day appears as T.
        var staff = await c.GetStringAsync($"/Admin/Attendance/EmployeeReport?q=I10 Rex&to={Day}");
        Assert.Matches("I10 Rex Report(?s:.*?)>T<", staff);
    }
}
