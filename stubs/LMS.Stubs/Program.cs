// Starts the stand-ins for a person: dotnet run --project stubs/LMS.Stubs [--urls http://127.0.0.1:5090]
LMS.Stubs.StubServer.Build(args).Run();
