// The phone stand-in's start: shows the app's screen and takes a typed line at a time from
// standard input (which may be a file, so that a run can be replayed).
using System;
using Lanvenia.Device;

using var phone = new Phone();
phone.Start();
foreach (var error in phone.Errors)
{
    Console.WriteLine("!! " + error);
}
Console.Write(phone.Screen());
string line;
while ((line = Console.ReadLine()) != null)
{
    if (Console.IsInputRedirected)
    {
        Console.WriteLine("> " + line);
    }
    Console.Write(phone.Input(line));
}
