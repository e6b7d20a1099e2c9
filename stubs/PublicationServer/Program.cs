// Stand-in for the identity server and the publication web API: starts the server that PublicationServerApp builds.
// dotnet run --project stubs/PublicationServer -- --urls http://127.0.0.1:5080 [--data FILE] [--employee ID]
PublicationServer.PublicationServerApp.Build(args).Run();
