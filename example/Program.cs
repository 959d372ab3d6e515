// The start: does the engine's part. Builds the stage scene, then runs host commands from standard input.
using System;

Host.Start();
string line;
while ((line = Console.ReadLine()) != null)
{
    var output = Host.Run(line);
    if (output.Length > 0) Console.WriteLine(output);
}
