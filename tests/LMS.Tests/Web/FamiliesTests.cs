/*
 * Drives the admin family pages over HTTP from creation to deletion, within the shared "web" test
 * collection. A family is created and renamed, gets a student member and a parent login, and is
 * then deleted. Later steps use the family id read from the Save redirect and the student id
 * created midway. The order matters: delete is refused while a student is still a member, and only
 * after the member and the login are removed does the second delete redirect to the family list.
 */
using System.Net;
using Xunit;

namespace LMS.Tests.Web;

[Collection("web")]
public sealed class FamiliesTests(WebApp web)
{
    [Fact]
    public async Task Family_gets_members_and_a_parent_login_and_is_deleted_once_empty()
    {
        // This admin client sends every admin request in the test; the parent signs in on a
        // separate client further down.
        var c = await web.SignedInAsync();
        Assert.Equal(HttpStatusCode.OK, (await c.GetAsync("/Admin/Families/Create")).StatusCode);
        var r = await WebApp.PostAsync(c, "/Admin/Families/Save", new() { ["Name"] = "I8 Khan Family", ["Phone"] = "0300" });
        // Save answers with a redirect to the family's edit page, and the last path segment of
        // that address is used as the family id for the later posts.
        var edit = r.Headers.Location!.OriginalString;
        var id = edit.Split('/').Last();
        Assert.Contains("I8 Khan Family", await (await c.GetAsync("/Admin/Families?q=I8%20Khan")).Content.ReadAsStringAsync());
        // Sending Save with an Id edits the existing family instead of adding a second one, so the
        // new name shows on the same edit page.
        await WebApp.PostAsync(c, "/Admin/Families/Save", new() { ["Id"] = id, ["Name"] = "I8 Khan Household", ["Phone"] = "0300" });
        Assert.Contains("I8 Khan Household", await WebApp.DecodedPageAsync(c, edit));

        var cls = await WebApp.CreateClassAsync(c, "I8 Family Class");
        var student = await WebApp.CreateStudentAsync(c, cls, "I8 Bilal", "I8-0401");
        await WebApp.PostAsync(c, $"/Admin/Families/AddMember/{id}", new() { ["registrationNo"] = "I8-0401" });
        Assert.Contains("I8 Bilal", await (await c.GetAsync(edit)).Content.ReadAsStringAsync());
        // An unknown registration number does not fail the request; the message appears on the
        // edit page that is loaded afterwards.
        await WebApp.PostAsync(c, $"/Admin/Families/AddMember/{id}", new() { ["registrationNo"] = "I8-NONE" });
        Assert.Contains("No student with registration no.", await (await c.GetAsync(edit)).Content.ReadAsStringAsync());

        await WebApp.PostAsync(c, "/Admin/Families/SetLogin", new() { ["id"] = id, ["userName"] = "i8parent", ["password"] = "Parent123" });
        Assert.Contains("i8parent", await (await c.GetAsync(edit)).Content.ReadAsStringAsync());
        var parent = await web.SignedInAsync("i8parent", "Parent123");
        // The root path sends this login to /Parent, which shows the login was made as a parent
        // login.
        Assert.Equal("/Parent", (await parent.GetAsync("/")).Headers.Location!.OriginalString);
        Assert.Contains("I8-0401", await (await parent.GetAsync($"/Parent/Child/{student}/AdmissionLetter")).Content.ReadAsStringAsync());

        // A login name already taken is refused for another family.
        var other = (await WebApp.PostAsync(c, "/Admin/Families/Save", new() { ["Name"] = "I8 Other Family" })).Headers.Location!.OriginalString;
        await WebApp.PostAsync(c, "/Admin/Families/SetLogin", new() { ["id"] = other.Split('/').Last(), ["userName"] = "i8parent", ["password"] = "Parent123" });
        Assert.Contains("is already taken.", await (await c.GetAsync(other)).Content.ReadAsStringAsync());

        await WebApp.PostAsync(c, "/Admin/Families/Delete", new() { ["id"] = id });
        Assert.Contains("Remove the students from this family", await (await c.GetAsync(edit)).Content.ReadAsStringAsync());

        await WebApp.PostAsync(c, $"/Admin/Families/RemoveMember/{id}", new() { ["studentId"] = student.ToString() });
        await WebApp.PostAsync(c, "/Admin/Families/RemoveLogin", new() { ["id"] = id });
        // After RemoveLogin the old name and password are tried on a fresh client, and the sign-in
        // must no longer answer with a redirect.
        Assert.NotEqual(HttpStatusCode.Redirect, (await WebApp.SignInAsync(web.Client(), "i8parent", "Parent123")).StatusCode);
        Assert.Equal("/Admin/Families", (await WebApp.PostAsync(c, "/Admin/Families/Delete", new() { ["id"] = id })).Headers.Location!.OriginalString);
        // Once the family is deleted, its edit page answers 404.
        Assert.Equal(HttpStatusCode.NotFound, (await c.GetAsync(edit)).StatusCode);
    }
}
