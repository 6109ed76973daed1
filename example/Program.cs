// Starts Jewel Block and plays it from typed commands, one a line, until the input ends:
//   drag S R C    drag the piece in slot S (0-2) so that its centre is over board row R, column C (0-7), and let go
//   tap S         click the piece in slot S (in rotate mode this turns it)
//   click PATH    click the button at PATH under the scene's root, e.g. BottomModel/RotateModel/RotateBtn
//   wait SECONDS  let the game run
using System;

var host = new GameHost();
host.Frames(GameHost.SettleTime);
Console.WriteLine(host.Screen());
string line;
while ((line = Console.ReadLine()) != null)
{
    if (line.Trim().Length == 0) continue;
    Console.WriteLine("> " + line.Trim());
    Console.WriteLine(host.Run(line));
}
