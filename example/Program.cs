using System;

// The start: loads the menu, then takes one command a line from standard input until its end or a quit.
Host.Start();
Console.WriteLine(Host.State());
string line;
while ((line = Console.ReadLine()) != null && Host.Do(line))
{
    Console.WriteLine(Host.State());
}
