/*
 * Builds the host from command-line args, awaits its initialization, then runs it.
 */
using LMS.Web;

var app = LmsHost.Build(args);
await LmsHost.InitializeAsync(app);
app.Run();
