// The NUnit tests (Tests.dll) reach the business layer's internal classes (044's timezone managers,
// interval enumerators, transactions), as the first commit's own tests of them do.
[assembly: System.Runtime.CompilerServices.InternalsVisibleTo("Tests")]
// The MMClient.dll stand-in's managed half (stubs/MMClient/Bridge) evaluates timezones with the same enumerators.
[assembly: System.Runtime.CompilerServices.InternalsVisibleTo("MMClientBridge")]
