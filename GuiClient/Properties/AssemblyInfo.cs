using System.Runtime.CompilerServices;

// The first commit's tests (Tests/TestTransactions.cs) reach the internal ExecMgrOperationQuene.
[assembly: InternalsVisibleTo("Tests")]
