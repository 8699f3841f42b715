// The host's part: builds the scene, then delivers the UI events typed on stdin, one a line, as
// README.md shows. At the end of input the scene is destroyed.
using System;

Scene.Build();
for (string line; (line = Console.ReadLine()) != null;)
{
    try
    {
        Scene.Execute(line);
    }
    catch (Exception e)
    {
        Console.WriteLine("error: " + (e.InnerException ?? e).Message);
    }
}
Scene.Destroy();
