// Stand-in for SQL Server: listens on 127.0.0.1 at the port given and keeps its data in a SQLite file.
using SqlServerStandIn;

int port = args.Length > 0 ? int.Parse(args[0]) : 14330;
string file = args.Length > 1 ? args[1] : "security.db";
using var server = new TdsServer(port, new Procedures($"Data Source={file}"));
Console.WriteLine($"SQL Server stand-in listening on 127.0.0.1:{server.Port}");
await Task.Delay(Timeout.Infinite);
