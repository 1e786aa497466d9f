// The start: plays Unity's part for the game. LEVEL (1 to 3) is the argument; commands come from
// standard input, one a line: wait SECONDS, post NAME, click NAME, goods N, drop N.
using System;

GameScene scene = GameScene.Load(args.Length > 0 ? int.Parse(args[0]) : 1);
Console.WriteLine(scene.Status());
for (string line = Console.ReadLine(); line != null; line = Console.ReadLine())
{
    scene.Command(line);
    Console.WriteLine(scene.Status());
}
