// The host's part, where Unity would stand: loads the scene (a GameObject with GE_Main), runs the frame loop at a fixed step
// and turns typed lines into the device's input. The game's log is the output.
using System;
using System.Globalization;
using UnityEngine;

const float frameStep = 1.0F / 60.0F;
new GameObject("Main").AddComponent<GE_Main>();
Host.Step(frameStep);

string line;
while ((line = Console.ReadLine()) != null)
{
    string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
    if (words.Length == 0)
    {
        continue;
    }
    Console.WriteLine("> " + line.Trim());
    switch (words[0])
    {
        case "down":
        case "move":
        case "up":
            Host.SetMouse(words[0] != "up", new Vector3(float.Parse(words[1], CultureInfo.InvariantCulture), float.Parse(words[2], CultureInfo.InvariantCulture), 0.0F));
            Host.Step(frameStep);
            break;
        case "wait":
            for (float t = 0.0F; t < float.Parse(words[1], CultureInfo.InvariantCulture); t += frameStep)
            {
                Host.Step(frameStep);
            }
            break;
        case "answer":
            AndroidPopUp.Answer(Enum.Parse<AndroidDialogResult>(words[1]));
            Host.Step(frameStep);
            break;
        case "quit":
            return;
        default:
            Console.WriteLine("Lines: down X Y, move X Y, up X Y (screen pixels, origin bottom left), wait SECONDS, answer YES|NO|REMIND|RATED|DECLINED, quit");
            break;
    }
}
