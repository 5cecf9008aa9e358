/*
 * Covers staff messaging over HTTP and a SignalR hub, SMS through a configurable gateway, live
 * classes and the AI assistant. A local StubServer is started once and shared; its address becomes
 * the SMS gateway URL or the assistant provider's base URL, and every SMS it receives is read back
 * from StubServer.Sms by message text. Gateway and assistant settings persist between requests, so
 * tests that change them put back the Log gateway and an empty provider in finally blocks. Each
 * test creates its own I13-prefixed people and classes and matches only messages that carry its
 * own words.
 */
using System.Net;
using System.Net.Http.Json;
using System.Security.Claims;
using System.Text.Json;
using System.Text.RegularExpressions;
using LMS.Domain.Enums;
using LMS.Domain.Identity;
using LMS.Stubs;
using Microsoft.AspNetCore.Hosting.Server;
using Microsoft.AspNetCore.Hosting.Server.Features;
using Microsoft.AspNetCore.Identity;
using Microsoft.AspNetCore.SignalR.Client;
using Microsoft.Extensions.DependencyInjection;
using Xunit;

namespace LMS.Tests.Web;

/// <summary>Messages with ChatHub, SMS through the gateway stand-in, live classes, and the assistant through the AI stand-in.</summary>
[Collection("web")]
public sealed class CommunicationTests(WebApp web)
{
    /// <summary>
    /// Lazy so the server starts on first use and only once; Lazy's default thread-safe mode makes
    /// concurrent first callers share one start task. Port 0 lets the OS choose a free port, and
    /// the bound address is read back from the server's addresses feature.
    /// </summary>
    private static readonly Lazy<Task<Uri>> Stub = new(async () =>
    {
        var app = StubServer.Build(["--urls", "http://127.0.0.1:0"]);
        await app.StartAsync();
        return new Uri(app.Services.GetRequiredService<IServer>().Features.Get<IServerAddressesFeature>()!.Addresses.First());
    });

    /// <summary>
    /// Returns the SMS received so far whose text contains the fragment; fragments carry the I13
    /// prefix and test-specific words so a Single check finds only this test's message.
    /// </summary>
    private static List<StubSms> SmsTo(string text) => StubServer.Sms.Where(s => s.Message.Contains(text)).ToList();

    /// <summary>
    /// Saves the gateway settings with fixed credentials; a null url posts an empty one, which is
    /// how the Log provider is put back.
    /// </summary>
    private static Task<HttpResponseMessage> Gateway(HttpClient c, string provider, string? url = null) =>
        WebApp.PostAsync(c, "/Admin/Sms/Gateway", new()
        {
            ["Input.Provider"] = provider, ["Input.Url"] = url ?? "", ["Input.ApiKey"] = "i13-key",
            ["Input.Username"] = "i13", ["Input.Password"] = "i13-password",
        });

    /// <summary>
    /// The assistant takes JSON, so the antiforgery token goes in the RequestVerificationToken
    /// header; without a conversationId the reply starts a conversation and returns its id.
    /// </summary>
    private static async Task<HttpResponseMessage> AskAsync(HttpClient c, string message, int? conversationId = null)
    {
        using var req = new HttpRequestMessage(HttpMethod.Post, "/Admin/Assistant/Send") { Content = JsonContent.Create(new { message, conversationId }) };
        req.Headers.Add("RequestVerificationToken", await WebApp.TokenAsync(c));
        return await c.SendAsync(req);
    }

    [Fact]
    public async Task Messages_reach_the_other_side_through_ChatHub()
    {
        // The teacher gets a separate cookie container so the hub connection can send the same
        // auth cookie the HTTP sign-in set.
        await web.CreateLoginAsync("i13.teacher", "Teacher12345", UserType.Employee, "Teacher");
        var cookies = new CookieContainer();
        // Redirects are not followed, so a successful sign-in shows as a Redirect status.
        var teacher = new HttpClient(new HttpClientHandler { CookieContainer = cookies, AllowAutoRedirect = false }) { BaseAddress = web.BaseAddress };
        Assert.Equal(HttpStatusCode.Redirect, (await WebApp.SignInAsync(teacher, "i13.teacher", "Teacher12345")).StatusCode);
        await using var hub = new HubConnectionBuilder().WithUrl(new Uri(web.BaseAddress, "/hubs/chat"), o => o.Cookies = cookies).Build();
        // Completes on the first "message" push; TrySetResult ignores any later ones.
        var pushed = new TaskCompletionSource<JsonElement>();
        hub.On<JsonElement>("message", m => pushed.TrySetResult(m));
        await hub.StartAsync();

        var admin = await web.SignedInAsync();
        // The teacher's user id is the userId value in the form the search result offers.
        var userId = Regex.Match(await admin.GetStringAsync("/Admin/Messages?q=i13.teacher"), "name=\"userId\" value=\"([^\"]+)\"").Groups[1].Value;
        var start = await WebApp.PostAsync(admin, "/Admin/Messages/Start", new() { ["userId"] = userId });
        // The conversation id is the trailing number of the Start redirect.
        var id = Regex.Match(start.Headers.Location!.OriginalString, @"(\d+)$").Groups[1].Value;
        Assert.Equal(HttpStatusCode.Redirect, (await WebApp.PostAsync(admin, "/Admin/Messages/Send", new() { ["id"] = id, ["body"] = "I13 hello teacher" })).StatusCode);

        // Waits up to ten seconds for the pushed message, otherwise failing with a timeout.
        var m = await pushed.Task.WaitAsync(TimeSpan.FromSeconds(10));
        Assert.Equal("I13 hello teacher", m.GetProperty("body").GetString());
        Assert.Equal(int.Parse(id), m.GetProperty("conversationId").GetInt32());
        // Before the teacher opens the thread, the message list marks that conversation as unread.
        Assert.Contains("data-unread=\"" + id + "\"", await teacher.GetStringAsync("/Admin/Messages"));

        // An empty body is dropped: the thread still holds the one message, now read.
        await WebApp.PostAsync(admin, "/Admin/Messages/Send", new() { ["id"] = id, ["body"] = "   " });
        // after=0 asks for every message from the start of the thread.
        var thread = await teacher.GetFromJsonAsync<JsonElement>($"/Admin/Messages/Poll?id={id}&after=0");
        Assert.Equal("I13 hello teacher", Assert.Single(thread.EnumerateArray()).GetProperty("body").GetString());
        Assert.DoesNotContain("data-unread=\"" + id + "\"", await teacher.GetStringAsync($"/Admin/Messages?id={id}"));
    }

    [Fact]
    public async Task Sms_goes_out_through_the_gateway_for_a_class_fee_reminders_and_the_gateway_test()
    {
        var stub = await Stub.Value;
        var c = await web.SignedInAsync();
        // The class fee given here is the 1,500 that appears later in the fee reminder.
        var classId = await WebApp.CreateClassAsync(c, "I13 SMS Class", 1500);
        // A local number with a space is sent in international form: 0300 1234567 goes out as
        // +923001234567.
        await WebApp.CreateStudentAsync(c, classId, "I13 Sana", "I13-SMS-1", new() { ["GuardianPhone"] = "0300 1234567" });
        try
        {
            // Saving the gateway redirects; the Http provider posts to the local server's
            // /sms/send.
            Assert.Equal(HttpStatusCode.Redirect, (await Gateway(c, "Http", new Uri(stub, "/sms/send").ToString())).StatusCode);
            await WebApp.PostAsync(c, "/Admin/Sms/GatewayTest", new() { ["number"] = "03009990001" });
            Assert.Contains("Sent via Http", await c.GetStringAsync("/Admin/Sms/Gateway"));
            // The gateway test sends to the number exactly as typed, without converting it.
            Assert.Equal("03009990001", Assert.Single(SmsTo("Your SMS gateway is working")).To);

            var send = await WebApp.PostAsync(c, "/Admin/Sms/Send", new()
            {
                ["Input.Audience"] = "class", ["Input.ClassId"] = classId.ToString(), ["Input.Message"] = "I13 notice for {Name} of {Class}",
            });
            Assert.Equal("/Admin/Sms/Log", send.Headers.Location!.OriginalString);
            var sms = Assert.Single(SmsTo("I13 notice"));
            // {Name} and {Class} are filled per recipient from the student and the class.
            Assert.Equal(("+923001234567", "I13 notice for I13 Sana of I13 SMS Class"), (sms.To, sms.Message));
            Assert.Contains("I13 SMS Class", await WebApp.PageAsync(c, "/Admin/Sms"));
            // The whole school and the staff, each with the recipient's name filled in.
            await WebApp.CreateEmployeeAsync(c, "I13 Sami", "I13-SMS-E1", new() { ["Mobile"] = "0333 7654321" });
            foreach (var audience in new[] { "students", "staff" })
                await WebApp.PostAsync(c, "/Admin/Sms/Send", new() { ["Input.Audience"] = audience, ["Input.Message"] = $"I13 {audience} notice for {{Name}}" });
            Assert.Equal("+923001234567", Assert.Single(SmsTo("I13 students notice for I13 Sana")).To);
            Assert.Equal("+923337654321", Assert.Single(SmsTo("I13 staff notice for I13 Sami")).To);

            // Generates this month's fees for the class, due in ten days, so the fee reminder
            // below has an unpaid fee to report.
            await WebApp.PostAsync(c, "/Admin/Fees/Generate", new()
            {
                ["Mode"] = "class", ["ClassId"] = classId.ToString(), ["Month"] = DateTime.Today.ToString("yyyy-MM"),
                ["DueDate"] = DateTime.Today.AddDays(10).ToString("yyyy-MM-dd"),
            });
            await WebApp.PostAsync(c, "/Admin/Sms/FeeReminders", new() { ["classId"] = classId.ToString() });
            // The reminder prints the amount with a thousands separator.
            Assert.Contains("fee of 1,500 for I13 Sana (I13 SMS Class)", Assert.Single(SmsTo("for I13 Sana (I13 SMS Class)")).Message);
            var log = await c.GetStringAsync("/Admin/Sms/Log?q=I13 Sana");
            Assert.Contains("FeeReminder", log);
            Assert.Contains("<td>Http</td>", log);
            Assert.Contains("I13 notice for I13 Sana", log);

            // Switching to SmsGate sends through the local server's /smsgate path, which records
            // the provider name with each message.
            await Gateway(c, "SmsGate", new Uri(stub, "/smsgate").ToString());
            await WebApp.PostAsync(c, "/Admin/Sms/GatewayTest", new() { ["number"] = "+923009990002" });
            Assert.Equal("SmsGate", Assert.Single(StubServer.Sms, s => s.To == "+923009990002").Provider);
        }
        finally { await Gateway(c, "Log"); }
    }

    [Fact]
    public async Task Sms_refuses_a_bad_number_and_an_empty_message_and_keeps_built_in_templates()
    {
        var c = await web.SignedInAsync();
        var bad = await (await WebApp.PostAsync(c, "/Admin/Sms/Send", new()
            { ["Input.Audience"] = "number", ["Input.Number"] = "12", ["Input.Message"] = "I13 never sent" })).Content.ReadAsStringAsync();
        Assert.Contains("Enter a valid mobile number.", bad);
        // An empty message re-renders the form with 200 instead of redirecting.
        var empty = await WebApp.PostAsync(c, "/Admin/Sms/Send", new() { ["Input.Audience"] = "number", ["Input.Number"] = "03001234567", ["Input.Message"] = "" });
        Assert.Equal(HttpStatusCode.OK, empty.StatusCode);
        Assert.DoesNotContain("I13 never sent", await c.GetStringAsync("/Admin/Sms/Log?q=I13 never"));

        Assert.Equal(HttpStatusCode.Redirect, (await WebApp.PostAsync(c, "/Admin/Sms/SaveTemplate", new() { ["Input.Name"] = "I13 Holiday", ["Input.Body"] = "School is closed on {Date}." })).StatusCode);
        var page = await c.GetStringAsync("/Admin/Sms/Templates");
        // The own template's id comes from the delete form whose button names it, and the built-in
        // Fee Reminder's from the edit=N in its Edit link.
        var ownId = Regex.Match(page, @"DeleteTemplate/(\d+)""[^>]*>\s*<button[^>]*Delete I13 Holiday").Groups[1].Value;
        var builtInId = Regex.Match(Regex.Match(page, @"<a [^>]*Edit Fee Reminder[^>]*>").Value, @"edit=(\d+)").Groups[1].Value;
        // Both deletes are posted; the built-in survives and the own template is gone.
        await WebApp.PostAsync(c, "/Admin/Sms/DeleteTemplate", new() { ["id"] = builtInId });
        await WebApp.PostAsync(c, "/Admin/Sms/DeleteTemplate", new() { ["id"] = ownId });
        page = await c.GetStringAsync("/Admin/Sms/Templates");
        Assert.Contains("Edit Fee Reminder", page);
        Assert.DoesNotContain("Edit I13 Holiday", page);
    }

    [Fact]
    public async Task Live_class_is_scheduled_opened_as_host_and_deleted()
    {
        var c = await web.SignedInAsync();
        // Five minutes from now, so the class is scheduled in the future.
        var at = DateTime.Now.AddMinutes(5);
        var fields = new Dictionary<string, string>
        {
            ["Input.Title"] = "I13 Algebra", ["Input.Audience"] = "AllStudents", ["Input.UseBuiltInRoom"] = "false", ["Input.JoinUrl"] = "ftp://example",
            ["Input.Date"] = at.ToString("yyyy-MM-dd"), ["Input.Time"] = at.ToString("HH:mm"), ["Input.DurationMinutes"] = "45",
        };
        // With the built-in room off, an ftp link is refused with the full-link message.
        Assert.Contains("Enter the full meeting link", await (await WebApp.PostAsync(c, "/Admin/LiveClasses/Create", fields)).Content.ReadAsStringAsync());
        // An outside link for one student or one member of staff, each found by number.
        var classId = await WebApp.CreateClassAsync(c, "I13 Live Class");
        await WebApp.CreateStudentAsync(c, classId, "I13 Lina", "I13-LIVE-1");
        await WebApp.CreateEmployeeAsync(c, "I13 Tariq", "I13-LIVE-E1");
        // For each one-person audience, a post without the number fails with the matching lookup
        // error, then the same post with the number redirects.
        foreach (var (audience, field, number) in new[] { ("SpecificStudent", "Input.StudentRegNo", "I13-LIVE-1"), ("SpecificTeacher", "Input.EmployeeNo", "I13-LIVE-E1") })
        {
            // A copy of the base fields with an https link and its own title.
            var one = new Dictionary<string, string>(fields) { ["Input.Title"] = "I13 " + audience, ["Input.Audience"] = audience, ["Input.JoinUrl"] = "https://meet.example/i13" };
            Assert.Contains(field == "Input.StudentRegNo" ? "Enter an existing registration no." : "Enter an existing employee no.",
                await (await WebApp.PostAsync(c, "/Admin/LiveClasses/Create", one)).Content.ReadAsStringAsync());
            one[field] = number;
            Assert.Equal(HttpStatusCode.Redirect, (await WebApp.PostAsync(c, "/Admin/LiveClasses/Create", one)).StatusCode);
        }
        var links = await c.GetStringAsync("/Admin/LiveClasses");
        // The tempered (?!</tr>) token keeps the match inside one table row, so the link must be
        // in the same row as the title.
        Assert.Matches(@"I13 SpecificStudent</div>(?:(?!</tr>)[\s\S])*?href=""https://meet.example/i13""", links);
        Assert.Matches(@"I13 SpecificTeacher</div>(?:(?!</tr>)[\s\S])*?href=""https://meet.example/i13""", links);

        // With the built-in room on, the ftp link no longer blocks the save.
        fields["Input.UseBuiltInRoom"] = "true";
        Assert.Equal(HttpStatusCode.Redirect, (await WebApp.PostAsync(c, "/Admin/LiveClasses/Create", fields)).StatusCode);

        // The room id is read from the Room link in the Algebra row.
        var id = Regex.Match(await c.GetStringAsync("/Admin/LiveClasses"), @"I13 Algebra</div>(?:(?!</tr>)[\s\S])*?/Admin/LiveClasses/Room/(\d+)").Groups[1].Value;
        var room = await c.GetStringAsync("/Admin/LiveClasses/Room/" + id);
        Assert.Matches(@"src=""https://meet\.jit\.si/lms\d+-[0-9a-f]{18}#", room);
        // The admin who scheduled the class opens the room as Host.
        Assert.Contains("Host", room);

        Assert.Equal(HttpStatusCode.Redirect, (await WebApp.PostAsync(c, "/Admin/LiveClasses/Delete", new() { ["id"] = id })).StatusCode);
        // Once deleted, the room page is 404.
        Assert.Equal(HttpStatusCode.NotFound, (await c.GetAsync("/Admin/LiveClasses/Room/" + id)).StatusCode);
    }

    [Fact]
    public async Task Assistant_answers_through_its_tools_and_a_confirmed_draft_is_sent()
    {
        var stub = await Stub.Value;
        // Points the assistant's provider at the local server through the base-URL environment
        // variable, which is process-wide.
        Environment.SetEnvironmentVariable("ANTHROPIC_BASE_URL", stub.ToString().TrimEnd('/'));
        var c = await web.SignedInAsync();
        var classId = await WebApp.CreateClassAsync(c, "I13 Bot Class");
        await WebApp.CreateStudentAsync(c, classId, "I13 Bilal", "I13-BOT-1", new() { ["GuardianPhone"] = "03214445566" });
        await WebApp.PostAsync(c, "/Admin/Assistant/Settings", new() { ["Provider"] = "Anthropic", ["Model"] = "stub-model", ["ApiKey"] = "i13-key" });
        try
        {
            Assert.Contains("value=\"stub-model\"", await WebApp.PageAsync(c, "/Admin/Assistant/Settings"));
            Assert.Contains("AI Assistant", await WebApp.PageAsync(c, "/Admin/Assistant"));
            // The SMS gateway is needed for the draft the assistant sends below.
            await Gateway(c, "Http", new Uri(stub, "/sms/send").ToString());
            var reply = await (await AskAsync(c, "Which classes are there? Use list_classes.")).Content.ReadFromJsonAsync<JsonElement>();
            // The reply content must report the list_classes result, including the class just
            // created.
            Assert.Matches(@"(?s)list_classes returned: .*I13 Bot Class", reply.GetProperty("message").GetProperty("content").GetString());
            var conversationId = reply.GetProperty("conversationId").GetInt32();

            // The $$ raw string interpolates {{classId}} and leaves {Name} literal; the draft
            // comes back Pending with one recipient and a preview filled for the class's only
            // student.
            var draft = await (await AskAsync(c, $$"""draft_sms {"audience":"class","classId":{{classId}},"message":"I13 trip letter for {Name}"}""", conversationId)).Content.ReadFromJsonAsync<JsonElement>();
            var message = draft.GetProperty("message");
            Assert.Equal(("Pending", 1, "I13 trip letter for I13 Bilal"), (message.GetProperty("actionStatus").GetString(),
                message.GetProperty("action").GetProperty("recipients").GetInt32(), message.GetProperty("action").GetProperty("preview").GetString()));
            // Confirming the pending action sends the SMS and marks it Done.
            var resolved = await (await WebApp.PostAsync(c, "/Admin/Assistant/Resolve", new() { ["id"] = message.GetProperty("id").ToString(), ["confirm"] = "true" }))
                .Content.ReadFromJsonAsync<JsonElement>();
            Assert.Equal("Done", resolved.GetProperty("actionStatus").GetString());
            Assert.Equal("+923214445566", Assert.Single(SmsTo("I13 trip letter")).To);

            var conversation = await c.GetFromJsonAsync<JsonElement>("/Admin/Assistant/Conversation/" + conversationId);
            // After two exchanges the conversation holds four messages.
            Assert.Equal(4, conversation.GetProperty("messages").GetArrayLength());
            Assert.Contains("list_classes", await c.GetStringAsync("/Admin/Assistant/Conversations"));
            await WebApp.PostAsync(c, "/Admin/Assistant/Delete", new() { ["id"] = conversationId.ToString() });
            // A deleted conversation is 404.
            Assert.Equal(HttpStatusCode.NotFound, (await c.GetAsync("/Admin/Assistant/Conversation/" + conversationId)).StatusCode);
        }
        finally
        {
            // Puts back the Log gateway and an empty provider whatever happens above.
            await Gateway(c, "Log");
            await WebApp.PostAsync(c, "/Admin/Assistant/Settings", new() { ["Provider"] = "" });
        }
    }

    [Fact]
    public async Task Assistant_refuses_without_a_provider_and_offers_no_tool_the_caller_lacks()
    {
        var c = await web.SignedInAsync();
        // An empty provider turns the assistant off, so a question is refused with BadRequest.
        await WebApp.PostAsync(c, "/Admin/Assistant/Settings", new() { ["Provider"] = "" });
        var off = await AskAsync(c, "Use list_classes.");
        Assert.Equal(HttpStatusCode.BadRequest, off.StatusCode);
        Assert.Contains("isn't set up yet", await off.Content.ReadAsStringAsync());

        var stub = await Stub.Value;
        Environment.SetEnvironmentVariable("ANTHROPIC_BASE_URL", stub.ToString().TrimEnd('/'));
        // A Teacher login given only the assistant and class-list permission claims, added through
        // UserManager inside a service scope because it is a scoped service.
        await web.CreateLoginAsync("i13.clerk", "Clerk12345", UserType.Employee, "Teacher");
        using (var scope = web.App.Services.CreateScope())
        {
            var users = scope.ServiceProvider.GetRequiredService<UserManager<ApplicationUser>>();
            await users.AddClaimsAsync((await users.FindByNameAsync("i13.clerk"))!,
                new[] { "AiAssistant.View", "AllClasses.View", "Classes.View" }.Select(p => new Claim("permission", p)));
        }
        // Signing in after the claims are added, so this login carries them.
        var clerk = await web.SignedInAsync("i13.clerk", "Clerk12345");
        await WebApp.PostAsync(c, "/Admin/Assistant/Settings", new() { ["Provider"] = "Anthropic", ["ApiKey"] = "i13-key" });
        try
        {
            // The clerk asks for the defaulters tool; the reply lists only tools the clerk may
            // use, naming list_classes and leaving the fee tool out.
            var reply = await (await AskAsync(clerk, "Who owes fees? Use get_defaulter_students.")).Content.ReadFromJsonAsync<JsonElement>();
            var text = reply.GetProperty("message").GetProperty("content").GetString();
            Assert.Contains("names none of the tools", text);
            Assert.Contains("list_classes", text);
            Assert.DoesNotContain("get_defaulter_students", text);
        }
        finally { await WebApp.PostAsync(c, "/Admin/Assistant/Settings", new() { ["Provider"] = "" }); }
    }
}
